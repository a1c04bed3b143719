/*
 * Plain interface without a ServiceContract for code that processes an email. IsHandled and Handle
 * take the same string id, and Handle also receives the EmailData along with separate response and
 * comments sections. The two flags report whether a handler deals with the full reply and with
 * comments.
 */
using System.Security.Cryptography.X509Certificates;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Actions.Common;
using System.Xml.Schema;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Email;

namespace TorveNor.ServiceLayer.Services.Email
{
    public interface IEmailHandler
    {
        bool IsHandled(string id);
        void Handle(EmailData emailData, string id, string responseSection, string commentsSection);
        bool HandleFullReply { get; }
        bool HandleComments { get; }
    }
}
