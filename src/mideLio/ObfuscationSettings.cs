/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace mideLio
{
    class ObfuscationSettings
    {
    }
}
