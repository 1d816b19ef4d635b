/*
 * Registers four ZwCAD commands. DrawRack opens the rack window modally and keeps a reference to
 * it only while it is open. The other three commands check that a drawing is active and then only
 * construct FRack, DrawFree or FFrame.
 */
using System;
using ZwSoft.ZwCAD.EditorInput;

using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;



namespace DrawRack
{
    // Inside the namespace, so that DrawFree names 006's class and not its namespace.
    using DrawFree;

    public class MainClass
    {
       
       
        /// <summary>
        /// Holds the DrawRack window and is non-null only while that window is shown.
        /// </summary>
        private DrawRack_wpf _winFrm;

        [CommandMethod("DrawRack")]
        public void Test()
        {
            // ShowDialog blocks until the window closes, and Closed clears the field before that,
            // so each DrawRack call opens a new window.
            if (_winFrm == null)
            {
                _winFrm = new DrawRack_wpf();
                _winFrm.Closed += _winFrm_Closed;
            _winFrm.ShowDialog();
            }
        }


        [CommandMethod("FillRack")]
        public void FillRack()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            // Constructing the object is this command's only step; the instance is not used
            // afterwards.
            FRack FR = new FRack();
        }
        [CommandMethod("DrawFree")]
        public void DrawFree()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            DrawFree FR = new DrawFree();
        }
        [CommandMethod("FillChassis")]
        public void FillFrame()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            FFrame FR = new FFrame();
        }

        private void _winFrm_Closed(object sender, EventArgs e)
        {
            _winFrm = null;
        }
    }
}
