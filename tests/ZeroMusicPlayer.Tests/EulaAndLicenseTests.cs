/*
 * Checks the EULA acceptance file, the licence file and licence request, and the Encrypt helper
 * they rest on. The constructor and Dispose delete Settings/EulaAccepted.dat and the licence file,
 * so each test starts without acceptance or licence. Encrypted data is checked only by round trips
 * through Encrypt, with each pair passing the same flag when encrypting and decrypting.
 */
using System;
using System.IO;
using System.Text;
using com.alvoto.Copilot;
using com.alvoto.Copilot.Encryption;
using com.alvoto.MediaPlayer.Player;
using Xunit;

namespace ZeroMusicPlayer.Tests
{
    public class EulaAndLicenseTests : IDisposable
    {
        private readonly string settingsDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings");
        private readonly string eulaFile;

        public EulaAndLicenseTests()
        {
            eulaFile = Path.Combine(settingsDirectory, "EulaAccepted.dat");
            File.Delete(eulaFile);
            File.Delete(new License().LicenseFilePath);
        }

        public void Dispose()
        {
            File.Delete(eulaFile);
            File.Delete(new License().LicenseFilePath);
        }

        [Fact]
        public void AcceptedEulaIsRememberedOnThisMachineOnly()
        {
            Assert.False(new EulaAccepted().CheckEulaAccepted());

            Assert.True(new EulaAccepted().CreateEulaAcceptedFile());
            Assert.True(new EulaAccepted().CheckEulaAccepted());

            // A correctly encrypted file whose content names another machine is expected to be
            // rejected, so the check depends on this machine's name and not only on the file
            // existing and decrypting.
            byte[] otherMachine = Encoding.ASCII.GetBytes("OTHER-" + Environment.MachineName);
            new Encrypt().EncryptMemoryStreamToFile(eulaFile, new MemoryStream(otherMachine), true);
            Assert.False(new EulaAccepted().CheckEulaAccepted());
        }

        [Fact]
        public void WithoutAValidLicenceFileTheProgramStaysInEvaluation()
        {
            License license = new License();
            // No licence file exists yet, so validation is expected to fail; a plain-text file
            // copied into place is expected to fail too.
            Assert.False(license.ValidateLicenseFile(1));

            string notALicence = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notALicence.zlf");
            File.WriteAllText(notALicence, "not a licence");
            File.Copy(notALicence, license.LicenseFilePath, true);
            File.Delete(notALicence);
            Assert.False(new License().ValidateLicenseFile(1));
        }

        [Fact]
        public void LicenceRequestHoldsMachineAndUserName()
        {
            string requestFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseRequest.rzlf");
            File.Delete(requestFile);

            new License().WriteLicenseRequest();

            // The request is decoded as UTF-16 (Encoding.Unicode), while the EULA test writes
            // ASCII bytes.
            byte[] request = new Encrypt().DecryptFile(requestFile, true).ToArray();
            Assert.Equal("MachineName = " + Environment.MachineName + ":UserName = " + Environment.UserName,
                Encoding.Unicode.GetString(request));
            File.Delete(requestFile);
        }

        [Fact]
        public void EncryptedDataDecryptsBackExactly()
        {
            byte[] plain = Encoding.ASCII.GetBytes("MachineName = " + Environment.MachineName);
            Encrypt encrypt = new Encrypt();

            Assert.Equal(plain, encrypt.DecryptBase64String(encrypt.EncryptMemoryStreamToBase64String(new MemoryStream(plain))).ToArray());

            string rawFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "encrypted.dat");
            Assert.True(encrypt.EncryptMemoryStreamToFile(rawFile, new MemoryStream(plain), false));
            // The file must differ from the plain bytes, so they are not stored as they are, yet
            // it must decrypt back to them exactly.
            Assert.NotEqual(plain, File.ReadAllBytes(rawFile));
            Assert.Equal(plain, encrypt.DecryptFile(rawFile, false).ToArray());
            File.Delete(rawFile);
        }

        [Fact]
        public void PurchaseOrderKeyWrapsTheMachineName()
        {
            string machine = Convert.ToBase64String(Encoding.Unicode.GetBytes(Environment.MachineName));

            // Expected key: the Base64 of the UTF-16 machine name between fixed markers.
            Assert.Equal("/n{{X{{" + machine + "}}X}}", new License().EncodePurchaseOrderKey());
        }
    }
}
