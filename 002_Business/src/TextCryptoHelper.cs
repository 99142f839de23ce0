/*
 * Wraps DataOptions and ChecksumOptions to transform strings. Each call builds a new DataOptions
 * and sets the same fixed phrase on it before converting the text.
 */
using Prototype.Business.Model.Lib;

internal sealed class TextCryptoHelper
{
    internal string EncryptText(string plainText)
    {
        DataOptions dataOptions = new DataOptions();
        dataOptions.SetRythamWords("AU&*!f42#&;WD2:)_f3dz?SC~^#D7");
        string returnValue = dataOptions.GetAESEncryptedText(plainText);
        return returnValue;
    }

    internal string DecryptText(string plainText)
    {
        DataOptions dataOptions = new DataOptions();
        dataOptions.SetRythamWords("AU&*!f42#&;WD2:)_f3dz?SC~^#D7");
        string returnValue = dataOptions.GetAESDecryptedText(plainText);
        return returnValue;
    }

    /// <summary>
    /// Encrypts first and then hashes a fixed prefix plus that result. Changing either the phrase
    /// or the prefix changes every checksum, so checksums computed earlier would no longer match.
    /// </summary>
    internal string ComputeChecksum(string plainText)
    {
        string encryptedLogin = EncryptText(plainText);

        ChecksumOptions checksumOptions = new ChecksumOptions();
        string returnValue = checksumOptions.GetMD5OfStringTextUTF("wdxa:Df-d>Fd:" + encryptedLogin);
        return returnValue;
    }
}
