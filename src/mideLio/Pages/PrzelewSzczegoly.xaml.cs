/*
 * Shows one transfer's details in a WPF control, with DataContext set to the control itself. The
 * constructor copies MainApp.m_przelew into a private Przelew and fills the text blocks from that
 * copy. The type text comes from a code prefix. The close button shuts the hosting window. Loading
 * and closing both reset the app's idle timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using App;

namespace mideLio.Pages
{
	/// <summary>
	/// Pokazuje szczegóły przelewu.
	/// </summary>
	public partial class PrzelewSzczegoly : UserControl
	{
		/// <summary>
		/// Filled by kopiujZ. Every displayed field is read from this instance.
		/// </summary>
		Przelew pp = new Przelew();

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public PrzelewSzczegoly()
		{
			InitializeComponent();
			this.DataContext = this;

			// Data is loaded in the constructor, so MainApp.m_przelew must be set before this control
			// is created.
			zaladujDane();
		}

		#region przyciski i funkcje

		private void btnZamknij_Click(object sender, RoutedEventArgs e)
		{
			ZamknijToOkno();
		}

		private void ZamknijToOkno()
		{
			MainApp.ResetIdleTimer();

			// Closes the whole window that hosts this control, not just the control.
			Window w = Window.GetWindow(this);
			w.Close();
		}

		#endregion

		#region logika

		// wczytaj dane przelewu a żądanego z MainApp.m_przelew
		private void zaladujDane()
		{
			MainApp.ResetIdleTimer();

			pp.kopiujZ(MainApp.m_przelew);

			tbRachNadawcy.Text = Tools.dodajSpacje(pp.rachNadawcy);
			tbNadawca.Text = pp.nadawca1 + "\r\n" + pp.nadawca2 + "\r\n" + pp.nadawca3 + "\r\n" + pp.nadawca4;
			// The account parts are joined in this fixed order, ro7 first and ro1 last, before
			// spacing is added.
			tbRachOdbiorcy.Text = Tools.dodajSpacje(pp.ro7 + pp.ro2 + pp.ro5 + pp.ro4 + pp.ro3 + pp.ro6 + pp.ro1);
			tbOdbiorca.Text = pp.odbiorca1 + "\r\n" + pp.odbiorca2 + "\r\n" + pp.odbiorca3 + "\r\n" + pp.odbiorca4;
			tbTytul.Text = pp.tytul1 + " " + pp.tytul2 + " " + pp.tytul3 + " " + pp.tytul4;
			// Trim removes padding left by unused leading digit groups and the trailing space when
			// waluta is empty. For example, 1234.5 with "PLN" gives "1 234.50 PLN", with the
			// decimal separator taken from the current culture.
			tbKwota.Text = String.Format("{0:### ### ##0.00} {1}", pp.kwota, pp.waluta).Trim();
			tbData.Text = pp.data.ToString("yyyy-MM-dd");
			tbTyp.Text = okreslTyp(pp.typ);
			tbPodpis.Text = ((pp.podpisy == "") ? "Brak podpisów" : pp.podpisy);
			tbDataModyfikacji.Text = pp.data_modyfikacji.ToString("yyyy-MM-dd");
			// An empty modifier hides the modifier row and relabels the date as the creation date.
			if (pp.kto_modyfikowal == "")
			{
				tbTytZmodyfikowal.Visibility = Visibility.Collapsed;
				tbKtoZmodyfikowal.Visibility = Visibility.Collapsed;

				tbTytDataModyfikacji.Text = "Data utworzenia:";
			}
			else
			{
				tbTytZmodyfikowal.Visibility = Visibility.Visible;
				tbKtoZmodyfikowal.Visibility = Visibility.Visible;

				tbTytDataModyfikacji.Text = "Data modyfikacji:";
				tbKtoZmodyfikowal.Text = pp.kto_modyfikowal;
			}
		}

		/// <summary>
		/// Sprawdza typ przelewu na podstawie jego 4 pierwszych cyfr.
		/// </summary>
		/// <param name="wej">Numer przelewu.</param>
		/// <returns>Opis przelewu.</returns>
		private string okreslTyp(string wej)
		{
			string typ = "";
			string tmp = "";

			try
			{
				// Input shorter than four characters throws here, and the empty catch returns "".
				// So "LO" alone yields "", not "lokata".
				tmp = wej.Substring(0, 4);

				switch (tmp.ToUpper())
				{
					// "5111111" gives sorbnet. "5111" alone, or followed by any other text, gives
					// "przelew dowolny".
					case "5111": typ = (wej.Substring(4) == "111") ? "sorbnet" : "przelew dowolny"; break;
					case "5112": typ = "ZUS"; break;
					case "7111": typ = "przelew podatkowy"; break;
					case "0121": typ = "polecenie zapłaty"; break;
					default:
					// This match is case-sensitive, unlike the outer one. So "lo12" or any unknown
					// prefix leaves "".
					switch(wej.Substring(0, 2) ) 
					{
						case "LO": typ = "lokata"; break;
						case "DW": typ = "dewizowy"; break;
						case "AW": typ = "autowypłata"; break;
						case "BM": typ = "doładowanie"; break;
						case "BC": typ = "BlueCash"; break;
						case "EE": typ = "Express Elixir"; break;
					}
					break;
				}
			}
			catch { }

			return typ;
		}
		#endregion

	}
}
