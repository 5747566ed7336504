namespace Handelabra
{
    /// <summary>
    /// Hides stored text from casual reading; Unobfuscate undoes Obfuscate for the same key.
    /// </summary>
    public interface IObfuscator
    {
        string Obfuscate(string original, string key);

        string Unobfuscate(string obfuscated, string key);
    }
}
