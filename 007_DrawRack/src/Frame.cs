/*
 * Holds plain data for frames: Frame ties a drawing object's ObjectId to a frame name, a view and
 * an inches flag, while CheckFrame keeps name, view, slots, rows, SA and model, all as text.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZW = ZwSoft.ZwCAD.ApplicationServices;

//В данном файле                                        ДЛЯ ДОВОДЧИКОВ

namespace DrawRack
{
    public class Frame
    {
        public ObjectId Obj { get; set; }
        public string FrameName { get; set; }
        public string View { get; set; }
        public bool Inches { get; set; }
    }

    /// <summary>
    /// Every field is a string, so counts such as slots and rows must be parsed before any
    /// arithmetic.
    /// </summary>
    public class CheckFrame
    {
        public string Check_FrameName { get; set; }
        public string Check_FrameView { get; set; }
        public string Check_FrameSlots { get; set; }
        public string Check_FrameRows { get; set; }
        public string Check_FrameSA { get; set; }
        public string Check_FrameModel { get; set; }
    }
}
