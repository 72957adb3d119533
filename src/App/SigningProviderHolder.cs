namespace App
{
	/// <summary>
	/// Shared slot for the RSA key provider used when signing.
	/// </summary>
	internal sealed class SigningProviderHolder
	{
		/// <summary>
		/// Static and unsynchronized; set before any signing call reads it.
		/// </summary>
		internal static System.Security.Cryptography.RSACryptoServiceProvider Provider;
	}
}
