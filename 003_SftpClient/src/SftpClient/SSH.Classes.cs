using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Net.Mail;
using System.Net.Mime;

using nsoftware.RaldaRix;

using SftpClient;


#pragma warning disable 1591

namespace SftpClient {
}
