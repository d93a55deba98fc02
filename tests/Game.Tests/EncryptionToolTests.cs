/*
 * Round-trips a JSON body with a non-ASCII letter through AES_encrypt and AES_decrypt, and expects
 * text that was never encrypted to decrypt to an empty string.
 */
using Xunit;

public class EncryptionToolTests
{
    [Fact]
    public void BodyEncryptedThenDecryptedComesBackWholeAndForeignTextReadsEmpty()
    {
        string body = "{\"login\":\"Zoé\",\"hash\":\"5f4dcc3b\",\"items\":[1,2,3]}";

        string sent = EncryptionTool.AES_encrypt(body);

        Assert.NotEqual(body, sent);
        Assert.Equal(body, EncryptionTool.AES_decrypt(sent));
        Assert.Equal(string.Empty, EncryptionTool.AES_decrypt("<html>502 Bad Gateway</html>"));
    }
}
