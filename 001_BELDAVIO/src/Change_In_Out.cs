/*
 * Merges extra input and output connector text into base connector strings and keeps the results
 * in static fields, so setConn must run before getConn_In or getConn_Out return anything but null.
 */
using System;
 using System.Linq;

namespace BELDAVIO
{
    static class Change_In_Out
    {
        static String Connector_in_r;
        static String Connector_out_r;

        /// <summary>
        /// Any value containing "No" counts as no connectors: base "No" with temp "SDI" gives
        /// "SDI", base "HDMI" with temp "SDI" gives "HDMI\SDI", and a temp of "No" leaves the base
        /// unchanged. Input and output follow the same rule.
        /// </summary>
        public static void setConn(String Connector_In, String Connector_Out, String temp_in, String temp_out)
        {
            if (Connector_In.Contains("No"))
            {
                if (temp_in.Contains("No"))
                    Connector_In = "No";
                else
                {
                    Connector_In = temp_in;
                }
            }
            else
            {
                if (temp_in.Contains("No"))
                    Connector_In += "";
                else
                    Connector_In += "\\" + temp_in;
            }
            Connector_in_r = Connector_In;
            //--------------------------------------------------------
            if (Connector_Out.Contains("No"))
            {
                if (temp_out.Contains("No"))
                    Connector_Out = "No";
                else
                {
                    Connector_Out = temp_out;
                }
            }
            else
            {
                if (temp_out.Contains("No"))
                    Connector_Out += "";
                else
                    Connector_Out += "\\" + temp_out;
            }
            Connector_out_r = Connector_Out;
        }

        public static String getConn_In()
        {
            return Connector_in_r;
        }

        public static String getConn_Out()
        {
            return Connector_out_r;
        }
    }
}
