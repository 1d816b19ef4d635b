/*
 * Finds every MText in the active drawing whose extended data, registered under the given
 * application name, matches a panel tag, a size and one cable end. It runs two whole-drawing
 * selections, one built from the first two MText entries and one from the fourth and third, then
 * merges their object ids without duplicates. The caller must supply at least four MText entries
 * and a tag array with at least two rows and two columns.
 */
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace CreatePanel
{
    public static class ChangeCableLabels
    {
        public static List<ObjectId> GetAllCableLabels(string application, string[,] tagInfo, List<MTextData> mtlist)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            //Ekran üzerindeki MText göre seçim yap
            TypedValue[] tv1 = new TypedValue[6];
            // The entries carry no logical-operator groups, so an MText is picked only when all
            // six conditions hold. The asterisks are wildcards: texts "A" and "B" give the pattern
            // "*|AB|*".
            tv1.SetValue(new TypedValue((int)DxfCode.Start, "MTEXT"), 0);
            tv1.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, application), 1);
            tv1.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|Panel*"), 2);
            tv1.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*" + tagInfo[0, 1] + "|*"), 3);//panelTag
            tv1.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|" + tagInfo[1, 1] + "|*"), 4);//Size
            tv1.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|" + mtlist[0].Text + mtlist[1].Text + "|*"), 5);//From
            SelectionFilter filter1 = new SelectionFilter(tv1);
            PromptSelectionResult psr1 = ed.SelectAll(filter1);

            TypedValue[] tv2 = new TypedValue[6];
            tv2.SetValue(new TypedValue((int)DxfCode.Start, "MTEXT"), 0);
            tv2.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, application), 1);
            tv2.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|Panel*"), 2);
            tv2.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*" + tagInfo[0, 1] + "|*"), 3);//panelTag
            tv2.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|" + tagInfo[1, 1] + "|*"), 4);//Size
            // This end joins the fourth text before the third, the reverse of the index order in
            // the first filter.
            tv2.SetValue(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "*|" + mtlist[3].Text + mtlist[2].Text+ "|*"), 5);//To
            SelectionFilter filter = new SelectionFilter(tv2);
            PromptSelectionResult ptr = ed.SelectAll(filter);

            List<ObjectId> Ids = new List<ObjectId>();
            // A status other than OK, such as when nothing matches, adds no ids from that
            // selection.
            if (psr1.Status == PromptStatus.OK)
                foreach (SelectedObject i in psr1.Value)
                {
                    Ids.Add(i.ObjectId);
                }
            if (ptr.Status == PromptStatus.OK)
                foreach (SelectedObject i in ptr.Value)
                {
                    Ids.Add(i.ObjectId);
                }
            // Removes ids that both selections found.
            Ids = Ids.Distinct().ToList();
            return Ids;
        }
    }
}
