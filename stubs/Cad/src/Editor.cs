// CAD host stand-in: the command line. Every prompt reads one line of the host's input: a point
// "x,y[,z]", an entity by its handle (hex, as LIST prints it), a selection as handles separated by
// spaces, or an angle in degrees; an empty line answers None, "*Cancel*" (or the input's end) Cancel.
using System.Globalization;
#if AUTOCAD
namespace Autodesk.AutoCAD.EditorInput
#else
namespace ZwSoft.ZwCAD.EditorInput
#endif
{
    public enum PromptStatus { Keyword = -5005, Error = -5001, Cancel = -5002, None = 5000, OK = 5100 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    [Flags]
    public enum UserInputControls { NoZeroResponseAccepted = 1, NoNegativeResponseAccepted = 2, NoDwgLimitsChecking = 4, Accept3dCoordinates = 128 }

    public abstract class PromptOptions
    {
        public string Message { get; set; }
    }
    public abstract class PromptEditorOptions : PromptOptions { }

    public class PromptEntityOptions : PromptEditorOptions
    {
        internal readonly List<(Type type, bool exact)> Allowed = new List<(Type, bool)>();
        internal string RejectMessage;
        public PromptEntityOptions(string message) { Message = message; }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));
    }
    public class PromptNestedEntityOptions : PromptEditorOptions
    {
        public PromptNestedEntityOptions(string message) { Message = message; }
    }
    public class PromptCornerOptions : PromptEditorOptions
    {
        public bool AllowNone { get; set; }
    }
    public class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message) { Message = message; }
    }
    public class PromptStringOptions : PromptEditorOptions
    {
        public PromptStringOptions(string message) { Message = message; }
        public bool AllowSpaces { get; set; }
    }
    public class PromptSelectionOptions : PromptOptions
    {
        public string MessageForAdding { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }
        internal PromptResult(PromptStatus status, string stringResult) : this(status) { StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }
        public Point3d Value { get; }
    }
    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status) { Value = value; }
        public double Value { get; }
    }
    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }
    public class PromptNestedEntityResult : PromptEntityResult
    {
        internal PromptNestedEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status, id, picked) { }
    }
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public abstract class SelectionSet : IEnumerable
    {
        public abstract int Count { get; }
        public abstract ObjectId[] GetObjectIds();
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new IdSelectionSet(ids);
        public IEnumerator GetEnumerator() => GetObjectIds().Select(id => new SelectedObject(id)).ToList().GetEnumerator();
    }
    class IdSelectionSet : SelectionSet
    {
        readonly ObjectId[] ids;
        internal IdSelectionSet(ObjectId[] ids) { this.ids = ids; }
        public override int Count => ids.Length;
        public override ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    /// <summary>Group 0 keeps entities of the listed types (DXF names); group 1001 keeps entities that
    /// carry XData of that regapp; group 1000 those with an XData string that matches. Patterns are
    /// comma separated, * as a wildcard. All groups must hold.</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }
        internal bool Matches(Entity e) => values.All(v =>
            v.TypeCode == 0 ? Wildcard(v.Value.ToString(), e.DxfName)
            : v.TypeCode == 1001 ? e.GetXDataForApplication(v.Value.ToString()) != null
            : v.TypeCode == 1000 ? (e.XData?.AsArray() ?? new TypedValue[0]).Any(x => x.TypeCode == 1000 && Wildcard(v.Value.ToString(), x.Value.ToString()))
            : throw new NotSupportedException("selection filter group " + v.TypeCode));

        static bool Wildcard(string patterns, string text) => patterns.Split(',').Any(t => System.Text.RegularExpressions.Regex.IsMatch(text,
            "^" + System.Text.RegularExpressions.Regex.Escape(t.Trim()).Replace("\\*", ".*") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    }

    public enum CursorType { RectangularCursor = 1, RubberBand = 2 }

    public abstract class JigPromptOptions : PromptOptions
    {
        public UserInputControls UserInputControls { get; set; }
        public bool AppendKeywordsToMessage { get; set; }
    }
    /// <summary>The base point a drag shows its rubber band from; the stand-in has no screen to show it on.</summary>
    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public CursorType Cursor { get; set; }
    }
    public class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
        public JigPromptPointOptions(string messageAndKeywords, string globalKeywords) { Message = messageAndKeywords; }
    }
    public class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions(string message) { Message = message; }
    }

    public abstract class JigPrompts
    {
        public abstract PromptPointResult AcquirePoint(JigPromptPointOptions options);
        public abstract PromptDoubleResult AcquireAngle(JigPromptAngleOptions options);
    }

    /// <summary>The answers a drag reads: a point, or an angle typed in degrees.</summary>
    class HostJigPrompts : JigPrompts
    {
        readonly Editor editor;
        internal PromptStatus Status = PromptStatus.OK;
        internal HostJigPrompts(Editor editor) { this.editor = editor; }
        public override PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            PromptPointResult r = editor.ReadPoint(options.Message ?? "Specify point");
            Status = r.Status;
            return r;
        }
        public override PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            string line = editor.Read(options.Message ?? "Specify angle", out PromptStatus status);
            double degrees = 0;
            if (status == PromptStatus.OK && !double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out degrees)) status = PromptStatus.Error;
            Status = status;
            return new PromptDoubleResult(status, degrees * Math.PI / 180);
        }
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
    }
    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected abstract bool Update();
        internal bool RunUpdate() => Update();
    }
    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(WorldDraw draw);
        internal bool RunWorldDraw(WorldDraw draw) => WorldDraw(draw);
    }

    public class Editor
    {
        readonly Document document;
        internal ObjectId[] ImpliedSelection = new ObjectId[0];
        ViewTableRecord view = new ViewTableRecord();
        internal Editor(Document document) { this.document = document; }
        Database Db => document.Database;

        public void WriteMessage(string message) => Console.Out.Write(message);
        /// <summary>The user draws in the world's coordinates: the host has no other UCS.</summary>
        public Matrix3d CurrentUserCoordinateSystem => Matrix3d.Identity;
        public void UpdateScreen() { }
        public void Regen() { }

        /// <summary>Shows the prompt and reads the answer line.</summary>
        internal string Read(string prompt, out PromptStatus status)
        {
            Console.Out.Write((prompt ?? "").TrimStart('\n') + ": ");
            string line = Console.In.ReadLine();
            if (Console.IsInputRedirected) Console.Out.WriteLine(line ?? "*Cancel*");
            line = line?.Trim();
            status = line == null || line == "*Cancel*" ? PromptStatus.Cancel : line == "" ? PromptStatus.None : PromptStatus.OK;
            return line;
        }

        internal PromptPointResult ReadPoint(string prompt)
        {
            while (true)
            {
                string line = Read(prompt, out PromptStatus status);
                if (status != PromptStatus.OK) return new PromptPointResult(status, Point3d.Origin);
                try { return new PromptPointResult(status, Point3d.Parse(line)); }
                catch (FormatException) { WriteMessage("\nPoint or option keyword required.\n"); }
            }
        }

        /// <summary>The entity with that handle, or null with a message.</summary>
        Entity ByHandle(string text)
        {
            if (long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)
                && Db.Objects.TryGetValue(h, out DBObject o) && o is Entity e && !e.IsErased)
                return e;
            WriteMessage("\nNo entity with handle " + text + ".\n");
            return null;
        }

        static Point3d PickPoint(Entity e) => e is BlockReference br ? br.Position : e.GeometricExtents.MinPoint;

        public PromptPointResult GetPoint(PromptPointOptions options) => ReadPoint(options.Message);

        /// <summary>The typed line; without AllowSpaces it ends at the first space, as the space bar ends the answer.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Read(options.Message, out PromptStatus status);
            if (status == PromptStatus.None) return new PromptResult(PromptStatus.OK, "");
            if (status != PromptStatus.OK) return new PromptResult(status);
            return new PromptResult(status, options.AllowSpaces ? line : line.Split(' ')[0]);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Read(options.Message, out PromptStatus status);
                if (status != PromptStatus.OK) return new PromptEntityResult(status, ObjectId.Null, Point3d.Origin);
                Entity e = ByHandle(line);
                if (e == null) continue;
                if (options.Allowed.Count > 0 && !options.Allowed.Any(a => a.exact ? e.GetType() == a.type : a.type.IsInstanceOfType(e)))
                {
                    WriteMessage((options.RejectMessage ?? "\nObject of the wrong type.") + "\n");
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, e.ObjectId, PickPoint(e));
            }
        }

        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            while (true)
            {
                string line = Read(options.Message, out PromptStatus status);
                if (status != PromptStatus.OK) return new PromptNestedEntityResult(status, ObjectId.Null, Point3d.Origin);
                Entity e = ByHandle(line);
                if (e != null) return new PromptNestedEntityResult(PromptStatus.OK, e.ObjectId, PickPoint(e));
            }
        }

        public PromptSelectionResult GetSelection() => Select("Select objects", null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => Select("Select objects", filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => Select(options.MessageForAdding ?? "Select objects", null);

        PromptSelectionResult Select(string prompt, SelectionFilter filter)
        {
            string line = Read(prompt, out PromptStatus status);
            if (status != PromptStatus.OK) return new PromptSelectionResult(status, null);
            var picked = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(ByHandle)
                .Where(e => e != null && (filter == null || filter.Matches(e))).Distinct().ToList();
            return Result(picked);
        }

        static PromptSelectionResult Result(List<Entity> entities) => entities.Count == 0
            ? new PromptSelectionResult(PromptStatus.Error, null)
            : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(entities.Select(e => e.ObjectId).ToArray()));

        public PromptSelectionResult SelectAll(SelectionFilter filter) =>
            Result(Db.ModelSpace.Entities.Where(e => !e.IsErased && (filter == null || filter.Matches(e))).ToList());

        /// <summary>The entities whose extents lie in or cross the window.</summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) =>
            Result(Db.ModelSpace.Entities.Where(e => !e.IsErased).Where(e =>
            {
                Extents3d x = e.GeometricExtents;
                return x.MinPoint.X <= Math.Max(pt1.X, pt2.X) && x.MaxPoint.X >= Math.Min(pt1.X, pt2.X)
                    && x.MinPoint.Y <= Math.Max(pt1.Y, pt2.Y) && x.MaxPoint.Y >= Math.Min(pt1.Y, pt2.Y);
            }).ToList());

        public PromptSelectionResult SelectLast() =>
            Result(Db.ModelSpace.Entities.Where(e => !e.IsErased).Reverse().Take(1).ToList());

        public void SetImpliedSelection(SelectionSet selectionSet) => ImpliedSelection = selectionSet?.GetObjectIds() ?? new ObjectId[0];
        public void SetImpliedSelection(ObjectId[] selectedObjects) => ImpliedSelection = selectedObjects ?? new ObjectId[0];

        /// <summary>A copy of the view shown; changing it shows nothing until SetCurrentView.</summary>
        public ViewTableRecord GetCurrentView() => (ViewTableRecord)view.Copy();
        public void SetCurrentView(ViewTableRecord value) => view = (ViewTableRecord)value.Copy();

        /// <summary>Reads the pointer's answer (a point, and an angle where the jig asks one), gives
        /// it to the jig's Sampler, then lets the jig update or draw its entity.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new HostJigPrompts(this);
            SamplerStatus sampled = jig.RunSampler(prompts);
            if (prompts.Status != PromptStatus.OK) return new PromptResult(prompts.Status);
            if (sampled == SamplerStatus.Cancel) return new PromptResult(PromptStatus.Cancel);
            if (jig is EntityJig entityJig) entityJig.RunUpdate();
            else if (jig is DrawJig drawJig) drawJig.RunWorldDraw(new WorldDraw());
            return new PromptResult(PromptStatus.OK);
        }
    }
}
