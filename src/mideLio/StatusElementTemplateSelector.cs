using System.Windows;
using System.Windows.Controls;

namespace mideLio
{
    /// <summary>
    /// Szablon wiersza przelewu: zaakceptowany (Fixed), niezaakceptowany pewny (Changing)
    /// albo niezaakceptowany niepewny (Changing2).
    /// </summary>
    public class StatusElementTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Fixed { get; set; }
        public DataTemplate Changing { get; set; }
        public DataTemplate Changing2 { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            Przelew p = item as Przelew;
            // Items other than Przelew get the base choice, which is null.
            if (p == null) return base.SelectTemplate(item, container);
            // Acceptance is checked before pewny, so an accepted transfer always uses Fixed.
            if (p.akceptacja) return Fixed;
            return p.pewny ? Changing : Changing2;
        }
    }
}
