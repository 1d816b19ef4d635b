/*
 * Registers the EquipmentAssignment command for ZwCAD. The command runs the license check and
 * opens the assignment window only if use is allowed. A static helper asks a remote entitlement
 * service about the signed-in online user and returns "Valid", "NotValid", or an empty string when
 * no user is signed in.
 */
using System;
using System.Runtime.CompilerServices;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

using RestSharp;
using System.Web;

namespace equipment_assignment
{
    public class CommandClass
    {
        [CommandMethod("EquipmentAssignment")]
        public void SM()
        {
            var avoka = new BELDAVIO.LimeLM();
            var canUse = avoka.SoftwareCanBeUsed();
            if (!canUse)
                return;
            EquipmentAssignment eawindow = new EquipmentAssignment();
            // Show opens the window modeless, so the command ends while the window stays open.
            eawindow.Show();
        }

        public static string CheckEntitleAutoCAD()
        {
            var res = "";
            var AppId = "YOUR_APP_STORE_APP_ID";
            var UserId = ZwSoft.ZwCAD.ApplicationServices.Application.GetSystemVariable("ONLINEUSERID") as string;
            // An empty online user id returns an empty string before any web request is made.
            if (UserId.Equals(""))
            {
                res = "";
                return res;
            }
            RestClient client = new RestClient("https://apps.autodesk.com");
            RestRequest request = new RestRequest("webservices/checkentitlement");
            request.Method = Method.GET;
            request.AddParameter("userid", UserId);
            request.AddParameter("appid", AppId);
            // Data is null when the request fails or the reply can't be mapped to
            // EntitlementResult, and that case falls through to "NotValid".
            var response = client.Execute<EntitlementResult>(request);
            // The result is also valid when the returned user id equals the fixed value, even if
            // IsValid is false.
            if (response.Data != null && (response.Data.IsValid || response.Data.UserId.Equals("EXAMPLEUSER01")))
            {
                res = "Valid";
                return res;
            }
            res = "NotValid";
            return res;
        }
    }
}
