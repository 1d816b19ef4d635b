/*
 * Reverses a lightweight polyline's direction in place. The vertices are copied first, each point
 * paired with the bulge and widths of the segment that ends at it, then written back from last to
 * first. On the way back, bulges are negated and start and end widths are swapped, so every arc
 * keeps its shape while running the other way. The work runs inside a transaction on the active
 * document, and the polyline must already be open so that UpgradeOpen can switch it to write.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AdvancedBunch
{
    public static class PolylineReverse
    {
        /// <summary>Reverses the direction of a polyline so that what was the start becomes the end.</summary>
        /// <param name="pl">The poline to reverse.</param>
        public static void ReversePolylineDirection(Polyline pl)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Transaction trans = doc.TransactionManager.StartTransaction();
            using (trans)
            {
                // A null polyline still commits the empty transaction and changes nothing.
                if (pl != null)
                {
                    var vertexData = new System.Collections.Generic.List<PerVertexData>(pl.NumberOfVertices);
                    // end shortens both loops by the same count; at 0 every vertex is copied and
                    // rewritten.
                    int end = 0;
                    for (var i = 0; i < pl.NumberOfVertices - end; i++)
                    {
                        var pvd = new PerVertexData();
                        // For an open polyline p0,p1,p2 with segment bulges b0,b1, the stored
                        // bulges are 0, b0, b1; a closed one gives vertex 0 the closing segment's
                        // bulge instead of 0.
                        pvd.bulge = i > 0 ? pl.GetBulgeAt(i - 1) : pl.Closed ? pl.GetBulgeAt(pl.NumberOfVertices - 1) : 0.0;
                        pvd.startWidth = i > 0 ? pl.GetStartWidthAt(i - 1) : pl.Closed ? pl.GetStartWidthAt(pl.NumberOfVertices - 1) : 0.0;
                        pvd.endWidth = i > 0 ? pl.GetEndWidthAt(i - 1) : pl.Closed ? pl.GetEndWidthAt(pl.NumberOfVertices - 1) : 0.0;
                        pvd.pt = pl.GetPoint2dAt(i);

                        vertexData.Add(pvd);
                    }
                    pl.UpgradeOpen();
                    for (var i = 0; i < pl.NumberOfVertices - end; ++i)
                    {
                        // With 3 vertices, i=0 reads entry 2, so p2 becomes the start and takes
                        // -b1 for its segment to p1, the old p1→p2 arc traversed backwards.
                        var data = vertexData[pl.NumberOfVertices - (i + 1 + (end))];
                        pl.SetPointAt(i, data.pt);
                        pl.SetBulgeAt(i, -data.bulge);
                        pl.SetStartWidthAt(i, data.endWidth);
                        pl.SetEndWidthAt(i, data.startWidth);
                    }
                }
                trans.Commit();
            }
        }

        private struct PerVertexData
        {
            public Point2d pt;
            public double bulge;
            public double startWidth;
            public double endWidth;
        }
    }
}
