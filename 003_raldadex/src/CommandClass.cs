/*
 * Registers the ZWCAD command that opens the main window once the licence check passes. It also
 * offers a separate entitlement check against the Autodesk App Store web service, which reports
 * its outcome as a string.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using raldadex.GUI;
using RestSharp;
using Scheme_Manager;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace raldadex
{
    public class CommandClass
    {
        /// <summary>
        /// If the software can't be used, the command stops silently, because SoftwareCanBeUsed has
        /// already shown its own message.
        /// </summary>
        [CommandMethod("GALRIRIO-Floor-Plans")]
        public void AFP()
        {
            BELDAVIO.LimeLM myActivation = new BELDAVIO.LimeLM();
            Boolean SC = myActivation.SoftwareCanBeUsed();
            if (SC == false)
                return;      

            

            var mainWindow = new MainWindow();
            mainWindow.Show();
        }

        /// <summary>
        /// Returns an empty string when no online user id is set. Returns "Valid" when the service
        /// reports a valid entitlement or the reply carries the fixed test user id. Otherwise it
        /// returns "NotValid", including when the response holds no data.
        /// </summary>
        public static string CheckEntitleAutoCAD()
        {
            string result = "";

            string appid = "YOUR_APP_ID";
            string useridRaw = Application.GetSystemVariable("ONLINEUSERID") as string;
            if (useridRaw.Equals(""))
            {
                result = "";
                return result;
            }

            var _client = new RestClient("https://apps.autodesk.com");
            var _request = new RestRequest("webservices/checkentitlement");
            _request.Method = Method.GET;
            _request.AddParameter("userid", useridRaw);
            _request.AddParameter("appid", appid);
            // The reply is deserialised into EntitlementResult; when that fails, Data is null and
            // the result is "NotValid".
            var response = _client.Execute<EntitlementResult>(_request);
            var data = response.Data;
            if (data != null && (data.IsValid || data.UserId.Equals("TESTUSER0001")))
            {
                result = "Valid";
                return result;
            }
            
            result = "NotValid";
            return result;
        }
    }
}
