// CAD host stand-in: the drawing's entities, with their geometry, extents and transformations.
#if AUTOCAD
namespace Autodesk.AutoCAD.DatabaseServices
#else
namespace ZwSoft.ZwCAD.DatabaseServices
#endif
{
    public enum LineWeight { ByLayer = -1, LineWeight030 = 30 }
    public enum Intersect { OnBothOperands = 0 }
    public enum AttachmentPoint { TopLeft = 1, MiddleCenter = 5 }
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2 }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; valid = true; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
        readonly bool valid;

        /// <summary>Grows to hold the point or the other extents; new Extents3d() holds nothing yet.</summary>
        public void AddPoint(Point3d point) => this = valid ? Of(new[] { MinPoint, MaxPoint, point }) : new Extents3d(point, point);
        public void AddExtents(Extents3d src) =>
            this = valid ? Of(new[] { MinPoint, MaxPoint, src.MinPoint, src.MaxPoint }) : src;

        /// <summary>Becomes the extents of its eight corners transformed.</summary>
        public void TransformBy(Matrix3d mat)
        {
            Point3d a = MinPoint, b = MaxPoint;
            this = Of(Enumerable.Range(0, 8).Select(i => new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z).TransformBy(mat)));
        }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Runtime.Exception("eNullExtents");
            return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                                 new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        public bool Visible { get; set; } = true;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        /// <summary>The name of the block that holds the entity ("" while it is in none).</summary>
        public string BlockName => (Owner as BlockTableRecord)?.Name ?? "";
        /// <summary>Takes the drawing's current settings: its current layer is always "0" here.</summary>
        public void SetDatabaseDefaults(Database database) => Layer = "0";
        public Colors.Color Color { get; set; }
        public int ColorIndex { get; set; } = 256;

        /// <summary>The points that bound the entity, in the coordinates of the block that holds it.</summary>
        internal abstract IEnumerable<Point3d> ExtentPoints();
        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());

        public void TransformBy(Matrix3d transform)
        {
            Touch();
            Transform(transform);
        }
        internal abstract void Transform(Matrix3d m);

        /// <summary>The straight segments the entity is drawn with (arcs by their chords); none where it has no such.</summary>
        internal virtual IEnumerable<(Point3d start, Point3d end)> Segments() => Enumerable.Empty<(Point3d, Point3d)>();

        /// <summary>Adds to points where this entity's segments cross or touch those of entityPointer (in the plane).</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            var found = new List<Point3d>();
            foreach (var (a, b) in Segments())
                foreach (var (c, d) in entityPointer.Segments())
                {
                    double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y, den = rx * sy - ry * sx;
                    if (Math.Abs(den) < 1e-12) continue; // parallel or overlapping: no single point
                    double t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / den, u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / den;
                    if (t < -1e-9 || t > 1 + 1e-9 || u < -1e-9 || u > 1 + 1e-9) continue;
                    Point3d p = Math.Abs(t) < 1e-9 ? a : Math.Abs(t - 1) < 1e-9 ? b : Math.Abs(u) < 1e-9 ? c : Math.Abs(u - 1) < 1e-9 ? d
                        : new Point3d(a.X + t * rx, a.Y + t * ry, a.Z + t * (b.Z - a.Z));
                    if (!found.Any(f => f.IsEqualTo(p))) found.Add(p);
                }
            foreach (Point3d p in found) points.Add(p);
        }

        /// <summary>A copy that belongs to no drawing, as Explode gives it.</summary>
        internal Entity Copy()
        {
            var copy = (Entity)Snapshot();
            copy.Database = null;
            copy.Owner = null;
            copy.HandleValue = 0;
            return copy;
        }
    }

    public abstract class Curve : Entity { }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
        internal override IEnumerable<(Point3d, Point3d)> Segments() => new[] { (StartPoint, EndPoint) };
        internal override void Transform(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
    }

    public class Circle : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            new[] { Center - new Vector3d(Radius, Radius, 0), Center + new Vector3d(Radius, Radius, 0) };
        internal override void Transform(Matrix3d m)
        {
            Radius *= Vector3d.XAxis.TransformBy(m).Length;
            Center = Center.TransformBy(m);
        }
    }

    public class Polyline : Curve
    {
        internal struct Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        internal List<Vertex> Vertices = new List<Vertex>();

        public Polyline() { }
        public Polyline(int vertices) { }

        public double Elevation { get; set; }
        public Vector3d Normal => Vector3d.ZAxis;

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            Touch();
            Vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }
        public Point3d GetPoint3dAt(int index) => new Point3d(Vertices[index].Point.X, Vertices[index].Point.Y, Elevation);
        public Point2d GetPoint2dAt(int index) => Vertices[index].Point;
        public void SetPointAt(int index, Point2d pt)
        {
            Touch();
            Vertex v = Vertices[index];
            v.Point = pt;
            Vertices[index] = v;
        }
        public int NumberOfVertices => Vertices.Count;
        public double GetBulgeAt(int index) => Vertices[index].Bulge;
        public double GetStartWidthAt(int index) => Vertices[index].StartWidth;
        public double GetEndWidthAt(int index) => Vertices[index].EndWidth;
        public void SetBulgeAt(int index, double bulge) => SetVertex(index, (ref Vertex v) => v.Bulge = bulge);
        public void SetStartWidthAt(int index, double startWidth) => SetVertex(index, (ref Vertex v) => v.StartWidth = startWidth);
        public void SetEndWidthAt(int index, double endWidth) => SetVertex(index, (ref Vertex v) => v.EndWidth = endWidth);
        delegate void VertexChange(ref Vertex v);
        void SetVertex(int index, VertexChange change)
        {
            Touch();
            Vertex v = Vertices[index];
            change(ref v);
            Vertices[index] = v;
        }

        /// <summary>Segment i runs from vertex i to the next (the last back to the first when closed).</summary>
        internal override IEnumerable<(Point3d, Point3d)> Segments() =>
            Enumerable.Range(0, Math.Max(0, Closed ? Vertices.Count : Vertices.Count - 1)).Select(i => (GetPoint3dAt(i), GetPoint3dAt((i + 1) % Vertices.Count))).ToList();

        /// <summary>At vertex i the parameter is i; along segment i it grows to i + 1 in proportion to the
        /// distance along the segment's chord.</summary>
        public double GetParameterAtPoint(Point3d point)
        {
            int i = 0;
            foreach (var (a, b) in Segments())
            {
                double length = a.DistanceTo(b), t = length == 0 ? 0 : (point - a).DotProduct(b - a) / (length * length);
                if (t >= -1e-9 && t <= 1 + 1e-9 && (a + (b - a) * t).DistanceTo(point) < 1e-6) return i + Math.Max(0, Math.Min(1, t));
                i++;
            }
            throw new Runtime.Exception("eInvalidInput");
        }

        // 003 (conduit outlines): ends, length, offsets and joins of straight-segment polylines.
        public bool Closed { get; set; }
        public Point3d StartPoint => GetPoint3dAt(0);
        public Point3d EndPoint => Closed ? StartPoint : GetPoint3dAt(Vertices.Count - 1);
        /// <summary>Along every segment, a bulged one by its arc.</summary>
        public double Length => Enumerable.Range(0, Closed ? Vertices.Count : Vertices.Count - 1).Sum(i =>
        {
            double chord = GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % Vertices.Count)), a = 4 * Math.Atan(Vertices[i].Bulge);
            return a == 0 ? chord : chord * a / 2 / Math.Sin(a / 2);
        });

        /// <summary>One polyline offsetDist to the right of the direction of travel (left when
        /// negative), each vertex where the offset segments meet.</summary>
        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            if (Vertices.Any(v => v.Bulge != 0)) throw new Runtime.Exception("eNotImplementedYet");
            int n = Vertices.Count, segments = Closed ? n : n - 1;
            Func<int, (Point2d p, double dx, double dy)> offset = i =>
            {
                Point2d a = Vertices[i].Point, b = Vertices[(i + 1) % n].Point;
                double len = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)), dx = (b.X - a.X) / len, dy = (b.Y - a.Y) / len;
                return (new Point2d(a.X + dy * offsetDist, a.Y - dx * offsetDist), dx, dy);
            };
            var result = new Polyline { Closed = Closed, Elevation = Elevation, Layer = Layer };
            for (int i = 0; i < n; i++)
            {
                bool first = i == 0 && !Closed, last = i == n - 1 && !Closed;
                var next = offset(last ? i - 1 : i);
                var prev = offset(first ? 0 : (i - 1 + n) % n);
                Point2d v = Vertices[i].Point, p = new Point2d(v.X + next.dy * offsetDist, v.Y - next.dx * offsetDist);
                double cross = prev.dx * next.dy - prev.dy * next.dx;
                if (!first && !last && Math.Abs(cross) > 1e-12)
                {
                    // Where the previous offset segment's line meets the next one's.
                    double t = ((next.p.X - prev.p.X) * next.dy - (next.p.Y - prev.p.Y) * next.dx) / cross;
                    p = new Point2d(prev.p.X + prev.dx * t, prev.p.Y + prev.dy * t);
                }
                result.AddVertexAt(i, p, 0, 0, 0);
            }
            var curves = new DBObjectCollection();
            curves.Add(result);
            return curves;
        }

        /// <summary>Adds, end to end, each polyline that starts or ends where this one does (reversed
        /// where needed); the polyline is closed when its ends meet at last.</summary>
        public void JoinEntities(Entity[] entities)
        {
            var rest = entities.Cast<Polyline>().ToList();
            while (rest.Count > 0)
            {
                Polyline pl = rest.FirstOrDefault(o => o.StartPoint.IsEqualTo(EndPoint) || o.EndPoint.IsEqualTo(EndPoint) || o.StartPoint.IsEqualTo(StartPoint) || o.EndPoint.IsEqualTo(StartPoint))
                    ?? throw new Runtime.Exception("eInvalidInput");
                rest.Remove(pl);
                Touch();
                List<Vertex> other = pl.Vertices.ToList();
                if (pl.StartPoint.IsEqualTo(EndPoint)) Vertices.AddRange(other.Skip(1));
                else if (pl.EndPoint.IsEqualTo(EndPoint)) { other.Reverse(); Vertices.AddRange(other.Skip(1)); }
                else if (pl.EndPoint.IsEqualTo(StartPoint)) Vertices.InsertRange(0, other.Take(other.Count - 1));
                else { other.Reverse(); Vertices.InsertRange(0, other.Take(other.Count - 1)); }
            }
            if (Vertices.Count > 2 && StartPoint.IsEqualTo(GetPoint3dAt(Vertices.Count - 1)))
            {
                Vertices.RemoveAt(Vertices.Count - 1);
                Closed = true;
            }
        }

        internal string VertexText
        {
            get => string.Join(" ", Vertices.Select(v => v.Point + (v.Bulge == 0 && v.StartWidth == 0 && v.EndWidth == 0 ? ""
                : "," + Point3d.Format(v.Bulge) + "," + Point3d.Format(v.StartWidth) + "," + Point3d.Format(v.EndWidth))));
            set
            {
                Vertices.Clear();
                foreach (string part in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    double[] d = part.Split(',').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Vertices.Add(new Vertex { Point = new Point2d(d[0], d[1]), Bulge = d.Length > 2 ? d[2] : 0, StartWidth = d.Length > 3 ? d[3] : 0, EndWidth = d.Length > 4 ? d[4] : 0 });
                }
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Vertices.Select((v, i) => GetPoint3dAt(i)).ToList();
        internal override void Transform(Matrix3d m)
        {
            for (int i = 0; i < Vertices.Count; i++)
            {
                Point3d p = GetPoint3dAt(i).TransformBy(m);
                Vertex v = Vertices[i];
                v.Point = new Point2d(p.X, p.Y);
                Vertices[i] = v;
            }
            Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }
    }

    public class DBText : Entity
    {
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double WidthFactor { get; set; } = 1;
        public double Rotation { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public AttachmentPoint Justify { get; set; }
        public ObjectId TextStyleId { get; set; }
        internal override string ClassName => "AcDbText";
        internal override string DxfName => "TEXT";

        /// <summary>A box of 0.6 × height per character, from Position for left text and from
        /// AlignmentPoint (its bottom centre or right end) otherwise.</summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            double w = (TextString ?? "").Length * Height * WidthFactor * 0.6;
            double left = HorizontalMode == TextHorizontalMode.TextRight ? -w : HorizontalMode == TextHorizontalMode.TextLeft ? 0 : -w / 2;
            Point3d anchor = HorizontalMode == TextHorizontalMode.TextLeft ? Position : AlignmentPoint;
            Matrix3d place = Matrix3d.Displacement(anchor - Point3d.Origin) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin);
            return new[] { new Point3d(left, 0, 0), new Point3d(left + w, 0, 0), new Point3d(left, Height, 0), new Point3d(left + w, Height, 0) }
                .Select(p => p.TransformBy(place)).ToList();
        }

        internal override void Transform(Matrix3d m)
        {
            Vector3d x = Vector3d.XAxis.TransformBy(m);
            Rotation += Math.Atan2(x.Y, x.X);
            Height *= Vector3d.YAxis.TransformBy(m).Length;
            Position = Position.TransformBy(m);
            AlignmentPoint = AlignmentPoint.TransformBy(m);
        }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; }
        public bool Invisible { get; set; }
        public bool Constant { get; set; }
        public bool Verifiable { get; set; }
        public bool LockPositionInBlock { get; set; }
        internal override string ClassName => "AcDbAttributeDefinition";
        internal override string DxfName => "ATTDEF";
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
        public bool Invisible { get; set; }
        internal override string ClassName => "AcDbAttribute";
        internal override string DxfName => "ATTRIB";

        /// <summary>Takes the definition's tag, text and style, placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attdef, Matrix3d blockTransform)
        {
            Touch();
            Tag = attdef.Tag;
            TextString = attdef.TextString;
            Invisible = attdef.Invisible;
            Layer = attdef.Layer;
            Height = attdef.Height;
            WidthFactor = attdef.WidthFactor;
            Rotation = attdef.Rotation;
            HorizontalMode = attdef.HorizontalMode;
            Position = attdef.Position;
            AlignmentPoint = attdef.AlignmentPoint;
            Transform(blockTransform);
        }
    }

    public class MText : Entity
    {
        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        /// <summary>The contents without formatting codes; each paragraph (\P) a line.</summary>
        public string Text => System.Text.RegularExpressions.Regex.Replace((Contents ?? "").Replace("\\P", "\n"), @"\\[A-Za-z][^;\\]*;|[{}]", "");
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            // Each paragraph (\P) a line; Location is the box's point that Attachment names.
            string[] lines = (Contents ?? "").Split(new[] { "\\P" }, StringSplitOptions.None);
            double w = lines.Max(l => l.Length) * TextHeight * 0.6, h = lines.Length * TextHeight * 1.5;
            int a = (int)Attachment - 1;
            Point3d topLeft = Location + new Vector3d(-w * (a % 3) / 2, h * (a / 3) / 2, 0);
            return new[] { topLeft, topLeft + new Vector3d(w, -h, 0) };
        }
        internal override void Transform(Matrix3d m)
        {
            TextHeight *= Vector3d.YAxis.TransformBy(m).Length;
            Location = Location.TransformBy(m);
        }
    }

    public class BlockReference : Entity
    {
        internal Matrix3d Transformation = Matrix3d.Identity;
        internal ObjectId BlockId;
        internal List<AttributeReference> Attributes = new List<AttributeReference>();
        internal override IEnumerable<DBObject> Children() => Attributes;
        internal override string DxfName => "INSERT";

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            BlockId = blockTableRecord;
            Position = position;
        }

        public ObjectId BlockTableRecord { get => BlockId; set { Touch(); BlockId = value; } }
        /// <summary>The stand-in has no dynamic blocks, so this is the block the reference shows.</summary>
        public ObjectId DynamicBlockTableRecord => BlockId;
        public string Name => (BlockId.Object as BlockTableRecord)?.Name;
        public Matrix3d BlockTransform => Transformation;
        /// <summary>The scale along the block's own axes; setting it scales the block about its insertion point.</summary>
        public Scale3d ScaleFactors
        {
            get => new Scale3d(Vector3d.XAxis.TransformBy(Transformation).Length, Vector3d.YAxis.TransformBy(Transformation).Length, Vector3d.ZAxis.TransformBy(Transformation).Length);
            set
            {
                Scale3d old = ScaleFactors;
                Touch();
                Transformation = Transformation * Matrix3d.Scaling(value.X / old.X, value.Y / old.Y, value.Z / old.Z);
            }
        }
        public UnitsValue BlockUnit { get; set; } = UnitsValue.Undefined;
        public Point3d Position
        {
            get => Point3d.Origin.TransformBy(Transformation);
            set => Transformation = Matrix3d.Displacement(value - Position) * Transformation;
        }
        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        public void RecordGraphicsModified(bool setModified) { }

        BlockTableRecord Definition => BlockId.Object as BlockTableRecord;

        /// <summary>The block's own entities, placed as this reference shows them; attribute references are not part of it.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            foreach (Entity e in Definition.Entities.Where(e => !e.IsErased))
            {
                Entity copy = e.Copy();
                copy.Transform(Transformation);
                entitySet.Add(copy);
            }
        }

        /// <summary>The visible geometry: the block's entities (its attribute definitions only when
        /// constant) and the visible attribute references.</summary>
        internal override IEnumerable<Point3d> ExtentPoints() =>
            Definition.Entities.Where(e => !e.IsErased && !(e is AttributeDefinition d && !d.Constant))
                .SelectMany(e => e.ExtentPoints()).Select(p => p.TransformBy(Transformation))
                .Concat(Attributes.Where(a => !a.IsErased && !a.Invisible).SelectMany(a => a.ExtentPoints()))
                .ToList();

        internal override void Transform(Matrix3d m)
        {
            Transformation = m * Transformation;
            foreach (AttributeReference a in Attributes)
            {
                a.Touch();
                a.Transform(m);
            }
        }
    }

    public class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        public ObjectId AppendAttribute(AttributeReference attributeReference)
        {
            owner.Touch();
            owner.Attributes.Add(attributeReference);
            if (owner.Database != null) owner.Database.Register(attributeReference, owner);
            return attributeReference.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => owner.Attributes.Where(a => !a.IsErased).Select(a => a.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A table: a block reference of its own cells (003 drags one with TableJig; 010 fills one).
    /// The host has no screen, so it keeps the grid of cells, row heights, column widths and merged
    /// ranges, and GenerateLayout has nothing to draw.</summary>
    public class Table : BlockReference
    {
        internal List<List<Cell>> Grid = new List<List<Cell>>();
        internal List<double> RowHeights = new List<double>(), ColumnWidths = new List<double>();
        internal List<CellRange> Merged = new List<CellRange>();
        int columns;

        public Table() : base(Point3d.Origin, ObjectId.Null) { }
        internal override string DxfName => "ACAD_TABLE";

        public ObjectId TableStyle { get; set; }
        public int NumRows
        {
            get => Grid.Count;
            set { Touch(); while (Grid.Count > value) { Grid.RemoveAt(Grid.Count - 1); RowHeights.RemoveAt(RowHeights.Count - 1); } InsertRows(Grid.Count, 0, value - Grid.Count); }
        }
        public int NumColumns
        {
            get => columns;
            set
            {
                Touch();
                columns = value;
                foreach (List<Cell> row in Grid) { while (row.Count > value) row.RemoveAt(row.Count - 1); while (row.Count < value) row.Add(new Cell()); }
                while (ColumnWidths.Count > value) ColumnWidths.RemoveAt(ColumnWidths.Count - 1);
                while (ColumnWidths.Count < value) ColumnWidths.Add(0);
            }
        }
        public CellRange Cells => CellRange.Create(this, 0, 0, NumRows - 1, NumColumns - 1);
        public RowsCollection Rows => new RowsCollection(this);

        public void InsertRows(int row, double height, int rows)
        {
            Touch();
            for (int i = 0; i < rows; i++)
            {
                Grid.Insert(row, Enumerable.Range(0, columns).Select(c => new Cell()).ToList());
                RowHeights.Insert(row, height);
            }
        }
        public void SetRowHeight(double height) { Touch(); for (int i = 0; i < RowHeights.Count; i++) RowHeights[i] = height; }
        public void SetColumnWidth(int col, double width) { Touch(); ColumnWidths[col] = width; }
        /// <summary>The stand-in's rows are all data rows: every cell takes the height.</summary>
        public void SetTextHeight(double height, int rowTypes) { Touch(); foreach (Cell c in Grid.SelectMany(r => r)) c.TextHeight = height; }
        public void SetTextHeight(int row, int column, double height) { Touch(); Grid[row][column].TextHeight = height; }
        public void SetTextString(int row, int column, string value) { Touch(); Grid[row][column].TextString = value; }
        public void SetAlignment(int row, int column, CellAlignment alignment) { Touch(); Grid[row][column].Alignment = alignment; }
        public void MergeCells(CellRange range) { Touch(); Merged.Add(range); }
        public void UnmergeCells(CellRange range) { Touch(); Merged.RemoveAll(range.Overlaps); }
        public void GenerateLayout() { }

        /// <summary>The cells' texts as the drawing file keeps them: a row a line, cells split by tabs.</summary>
        internal string CellText
        {
            get => string.Join("\n", Grid.Select(r => string.Join("\t", r.Select(c => c.TextString))));
            set
            {
                string[][] rows = value.Split('\n').Select(r => r.Split('\t')).ToArray();
                NumRows = 0;
                NumColumns = rows[0].Length;
                NumRows = rows.Length;
                for (int i = 0; i < rows.Length; i++)
                    for (int j = 0; j < rows[i].Length; j++) Grid[i][j].TextString = rows[i][j];
            }
        }
    }

    public enum CellAlignment { TopLeft = 1, MiddleCenter = 5 }

    public class Cell
    {
        public string TextString { get; set; } = "";
        public double TextHeight { get; set; }
        internal CellAlignment Alignment = CellAlignment.TopLeft;
    }

    public class CellRange
    {
        internal Table Table;
        internal int TopRow, LeftColumn, BottomRow, RightColumn;

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) =>
            new CellRange { Table = table, TopRow = topRow, LeftColumn = leftColumn, BottomRow = bottomRow, RightColumn = rightColumn };

        public Cell this[int row, int column] => Table.Grid[row][column];
        /// <summary>Whether any merged range of the table takes in cells of this one.</summary>
        public bool IsMerged => Table.Merged.Any(Overlaps);
        internal bool Overlaps(CellRange o) =>
            o.TopRow <= BottomRow && TopRow <= o.BottomRow && o.LeftColumn <= RightColumn && LeftColumn <= o.RightColumn;
    }

    public class Row : CellRange { }

    public class RowsCollection
    {
        readonly Table table;
        internal RowsCollection(Table table) { this.table = table; }
        public Row this[int index] =>
            new Row { Table = table, TopRow = index, BottomRow = index, LeftColumn = 0, RightColumn = table.NumColumns - 1 };
    }

    /// <summary>A picture placed in the drawing: its definition, and the plane of its lower left
    /// corner whose axes are its width and height.</summary>
    public class RasterImage : Entity
    {
        public ObjectId ImageDefId { get; set; }
        public CoordinateSystem3d Orientation { get; set; } = new CoordinateSystem3d();
        public bool ImageTransparency { get; set; }
        public double Rotation { get; set; }
        public double Width => Orientation.Xaxis.Length;
        public double ImageWidth => Width;
        internal override string DxfName => "IMAGE";

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Point3d o = Orientation.Origin;
            return new[] { o, o + Orientation.Xaxis, o + Orientation.Yaxis, o + Orientation.Xaxis + Orientation.Yaxis };
        }
        internal override void Transform(Matrix3d m) =>
            Orientation = new CoordinateSystem3d(Orientation.Origin.TransformBy(m), Orientation.Xaxis.TransformBy(m), Orientation.Yaxis.TransformBy(m));
    }

    /// <summary>The image file a raster image shows, kept in the drawing's image dictionary.</summary>
    public class RasterImageDef : DBObject
    {
        const string DictionaryName = "ACAD_IMAGE_DICT";
        public string SourceFileName { get; set; }
        internal bool IsLoaded;

        /// <summary>Reads the image file; a missing file leaves the image unloaded.</summary>
        public void Load() => IsLoaded = System.IO.File.Exists(SourceFileName);

        public static ObjectId GetImageDictionary(Database database) =>
            database.NamedObjects.Contains(DictionaryName) ? database.NamedObjects.Entries[DictionaryName].ObjectId : ObjectId.Null;

        public static ObjectId CreateImageDictionary(Database database) =>
            GetImageDictionary(database).IsNull ? database.NamedObjects.SetAt(DictionaryName, new DBDictionary()) : GetImageDictionary(database);
    }
}
