/*
 * Lists cable traces found in drawing files and exposes them to a data-bound view.
 * CableTraceViewModel fills its collection through CableTracesMethods.GetCableTraces, both at
 * construction and on each CableTraceUpdate call. GetCableTraces loops over the paths and calls
 * GetAllCableTraces per file. GetAllCableTraces reads each drawing into a side database and turns
 * every model-space polyline carrying extended data under _appName into a CableTrace with its
 * rounded-up length, object id and path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using CableRoutes.XData;
using System.ComponentModel;
using System.Windows;

namespace Scheme_Manager.Floorplans
{
    /// <summary>
    /// Plain record for one traced polyline; Length holds the ceiling of the polyline length as
    /// text.
    /// </summary>
    public class CableTrace
    {
        public ObjectId ObjectId { get; set; }
        public string UniqueId { get; set; }

        public string Model { get; set; }
        public string Length { get; set; }

        public string File { get; set; }
    }

    public class CableTraceViewModel : INotifyPropertyChanged
    {
        // PropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the caller's member name unless a name is passed explicitly.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }


        private ObservableCollection<CableTrace> cableTraceItems = new ObservableCollection<CableTrace>();
        public ObservableCollection<CableTrace> CableTraceItems
        {
            get { return cableTraceItems; }
            // Replacing the collection raises a CableTraceItems change so bindings switch to the
            // new instance; items added to the collection are reported by the collection itself.
            set
            {
                cableTraceItems = value;
                OnPropertyChanged("CableTraceItems");
            }
        }

        public CableTraceViewModel(List<string> files)
        {
            CableTraceItems = CableTracesMethods.GetCableTraces(files);
        }

        /// <summary>
        /// Rebuilds the whole list rather than merging, so traces from files no longer passed in
        /// disappear.
        /// </summary>
        public void CableTraceUpdate(List<string> files)
        {
            CableTraceItems = CableTracesMethods.GetCableTraces(files);
        }
    }

    public static class CableTracesMethods
    {
        /// <summary>
        /// Performs the same scan as the route version but keyed by a different application name.
        /// Any exception, whatever its cause, shows a message naming the file and returns the
        /// traces gathered before it.
        /// </summary>
        public static List<CableTrace> GetAllCableTraces(string file)
        {
            List<CableTrace> list = new List<CableTrace>();

            using (Database database = new Database(false, true))
            {
                try
                {
                    database.ReadDwgFile(file, System.IO.FileShare.ReadWrite, false, "");

                    using (Transaction t = database.TransactionManager.StartTransaction())
                    {
                        //get block table
                        BlockTable bt = t.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;

                        //get block table record
                        BlockTableRecord btr = t.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                        //iterate entitites
                        foreach (ObjectId id in btr)
                        {
                            if (id.ObjectClass.Name == "AcDbPolyline")
                            {
                                Polyline polyline = t.GetObject(id, OpenMode.ForRead) as Polyline;
                                if (polyline.GetXDataForApplication(_appName) != null)
                                {
                                    CableTrace cableTrace = CableTraces.XData.CableTraces.GetXData(_appName, polyline);
                                    // Rounded up and stored as text, e.g. 7.01 gives "8".
                                    cableTrace.Length = Math.Ceiling(polyline.Length).ToString();
                                    cableTrace.ObjectId = polyline.ObjectId;
                                    cableTrace.File = file;

                                    list.Add(cableTrace);
                                }
                            }
                        }
                        t.Commit();
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show($"File {file} was not found"); 
                }
            }
            return list;
        }

        /// <summary>
        /// Needs an active document. Traces are appended in file order, then in model-space order
        /// within each file.
        /// </summary>
        public static ObservableCollection<CableTrace> GetCableTraces(List<string> files)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            ObservableCollection<CableTrace> cableTraces = new ObservableCollection<CableTrace>();

            using (Transaction transaction = acCurDb.TransactionManager.StartTransaction())
            {
                //get block table
                BlockTable blockTable = transaction.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                //get block table record
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (string file in files)
                {
                    List<CableTrace> list = GetAllCableTraces(file);

                    foreach (CableTrace item in list)
                    {
                        cableTraces.Add(item);
                    }
                }

                transaction.Commit();
            }
            return cableTraces;
        }

        /// <summary>
        /// Application name whose extended data identifies trace polylines. It differs from the
        /// name used for cable routes, so the two scans select polylines by different extended
        /// data.
        /// </summary>
        private static string _appName = "GALRIRIORoutesTitle";
    }
}
