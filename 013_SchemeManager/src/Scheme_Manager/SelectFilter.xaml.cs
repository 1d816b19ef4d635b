/*
 * Shows a window that lists filter texts and zooms the active drawing's view to the extents paired
 * with the chosen entry. The constructor stores both dictionaries in static fields, fills the list
 * box with the text values and zooms at once to the first entry. Releasing the left mouse button
 * over the list repeats the zoom for the clicked text. Text and extents are joined through their
 * shared ObjectId key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System.Windows;
using System.Windows.Input;

namespace Scheme_Manager
{
    public partial class SelectFilter : Window
    {
        /// <summary>
        /// These are static, so every instance shares the dictionaries from the most recently
        /// constructed window.
        /// </summary>
        static Dictionary<ObjectId, Extents3d> dictToSetViewLocal = new Dictionary<ObjectId, Extents3d>();
        static Dictionary<ObjectId, string> dictToSelectFilterLocal = new Dictionary<ObjectId, string>();

        public SelectFilter(Dictionary<ObjectId, Extents3d> dictToSetView, Dictionary<ObjectId, string> dictToSelectFilter, string currentObject)
        {
            InitializeComponent();
            MainFilterSelect.Title = "Select Filter : " + currentObject;
            dictToSetViewLocal = dictToSetView;
            dictToSelectFilterLocal = dictToSelectFilter;
            FilterListBox.ItemsSource = dictToSelectFilter.Values;
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // ElementAt(0) throws when the filter dictionary is empty. If its first key has no
            // extents entry, FirstOrDefault yields the default pair.
            var toFindSetView = dictToSelectFilterLocal.ElementAt(0);
            var first = dictToSetViewLocal.FirstOrDefault(t => t.Key == toFindSetView.Key);
            SetViewToBlock(first.Key, first.Value, ed);
        }

        /// <summary>
        /// Converts the world-space extents to display coordinates by inverting the view's
        /// DCS-to-world matrix (twist, target offset and view direction). It then sizes the view to
        /// twice the extents and centres it on them, so the block fills about half the window.
        /// Example: DCS extents from (0,0) to (10,4) give width 20, height 8 and centre (5,2).
        /// </summary>
        private void SetViewToBlock(ObjectId id, Extents3d ext, Editor ed)
        {
            using (ViewTableRecord view = ed.GetCurrentView())
            {
                Matrix3d worldToDCS = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) *
                Matrix3d.Displacement(view.Target - Point3d.Origin) *
                Matrix3d.PlaneToWorld(view.ViewDirection);
                worldToDCS = worldToDCS.Inverse();
                ext.TransformBy(worldToDCS);
                view.Width = 2.0 * (ext.MaxPoint.X - ext.MinPoint.X);
                view.Height = 2.0 * (ext.MaxPoint.Y - ext.MinPoint.Y);
                view.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2.0, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0);
                ed.SetCurrentView(view);
            }
            List<ObjectId> list = new List<ObjectId>();
            list.Add(id);
            list.Clear();
        }

        private void FilterListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Document acDoc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            if (FilterListBox.SelectedItem == null)
                return;
            var selectedFilter = FilterListBox.SelectedItem.ToString();
            // Finds the key by its text. When several keys share the same text, the first in
            // enumeration order wins.
            var toFindSetView = dictToSelectFilterLocal.FirstOrDefault(t => t.Value.Equals(selectedFilter));
            var first = dictToSetViewLocal.FirstOrDefault(t => t.Key == toFindSetView.Key);
            SetViewToBlock(first.Key, first.Value, ed);
        }

        private void FilterListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }
    }
}
