// CAD host stand-in: its own drawing file format, plain text, one object a line:
//   TypeName Handle=1F Property=value ...      (values with spaces are quoted: "a b", \" and \\ escaped)
// A BlockTableRecord line opens a block whose entities follow until "End"; AttributeReference
// lines belong to the BlockReference before them; "XData code value" lines to the object before them.
// BlockReference names its block with Block=NAME; Polyline lists its vertices as "x,y,bulge,sw,ew ...";
// Table its cells' texts, a row a line.
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
#if AUTOCAD
namespace Autodesk.AutoCAD.DatabaseServices
#else
namespace ZwSoft.ZwCAD.DatabaseServices
#endif
{
    static class DrawingFile
    {
        static readonly Type[] simple = { typeof(string), typeof(double), typeof(int), typeof(bool), typeof(Point3d) };

        static IEnumerable<PropertyInfo> Persisted(Type t) => t.GetProperties()
            .Where(p => p.CanRead && p.GetSetMethod() != null && (simple.Contains(p.PropertyType) || p.PropertyType.IsEnum))
            .OrderBy(p => p.Name == "Name" || p.Name == "Tag" ? 0 : 1).ThenBy(p => p.Name);

        internal static void Save(Database db, string fileName)
        {
            using (var w = new StreamWriter(fileName))
            {
                w.WriteLine("CADDRAWING 1");
                foreach (SymbolTable table in new SymbolTable[] { db.LayerTable, db.RegAppTable })
                    foreach (SymbolTableRecord r in table.Records.Where(r => !r.IsErased)) Write(w, r, "");
                foreach (BlockTableRecord b in db.BlockTable.Records.Where(r => !r.IsErased))
                {
                    Write(w, b, "");
                    foreach (Entity e in b.Entities.Where(e => !e.IsErased)) Write(w, e, "  ");
                    w.WriteLine("End");
                }
            }
        }

        internal static void WriteModelSpace(Database db, TextWriter w)
        {
            foreach (Entity e in db.ModelSpace.Entities.Where(e => !e.IsErased)) Write(w, e, "");
        }

        static void Write(TextWriter w, DBObject o, string indent)
        {
            var line = new StringBuilder(indent + o.GetType().Name + " Handle=" + o.Handle);
            if (o is Table table) { if (table.NumRows > 0) line.Append(" Cells=" + Quote(table.CellText)); }
            else if (o is BlockReference br)
            {
                line.Append(" Block=" + Quote(br.Name));
                if ((Matrix3d.Displacement(Point3d.Origin - br.Position) * br.Transformation).ToText() != Matrix3d.Identity.ToText())
                    line.Append(" Transform=" + Quote(br.Transformation.ToText()));
            }
            if (o is Polyline pl) line.Append(" Vertices=" + Quote(pl.VertexText));
            DBObject blank = Blank(o.GetType());
            foreach (PropertyInfo p in Persisted(o.GetType()))
                if (p.Name == "Layer" || !Equals(p.GetValue(o), p.GetValue(blank)))
                    line.Append(" " + p.Name + "=" + Quote(Format(p.GetValue(o))));
            w.WriteLine(line);
            foreach (TypedValue v in o.XData?.AsArray() ?? new TypedValue[0])
                w.WriteLine(indent + "  XData " + v.TypeCode + " " + Quote(Format(v.Value)));
            if (o is BlockReference r)
                foreach (AttributeReference a in r.Attributes.Where(a => !a.IsErased)) Write(w, a, indent + "  ");
        }

        /// <summary>A new object of that type; only what differs from it is written.</summary>
        static DBObject Blank(Type t) =>
            t == typeof(BlockReference) ? new BlockReference(Point3d.Origin, ObjectId.Null) : (DBObject)Activator.CreateInstance(t);

        static string Format(object v) => v is double d ? Point3d.Format(d) : Convert.ToString(v, CultureInfo.InvariantCulture);

        static string Quote(string s) =>
            s != "" && s.All(c => c > ' ' && c != '"' && c != '\\') ? s : "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '\\' && i + 1 < line.Length) { char n = line[++i]; cur.Append(n == 'n' ? '\n' : n); }
                else if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any || cur.Length > 0) words.Add(cur.ToString()); cur.Clear(); any = false; }
                else cur.Append(c);
            }
            if (any || cur.Length > 0) words.Add(cur.ToString());
            return words;
        }

        internal static void Read(Database db, TextReader reader)
        {
            foreach (SymbolTable t in new SymbolTable[] { db.BlockTable, db.LayerTable, db.RegAppTable }) t.Records.Clear();
            foreach (long h in db.Objects.Keys.ToList())
                if (!(db.Objects[h] is SymbolTable)) db.Objects.Remove(h);
            BlockTableRecord block = null;
            BlockReference lastInsert = null;
            DBObject last = null;
            var pending = new List<(BlockReference, string)>();
            var xdata = new Dictionary<DBObject, ResultBuffer>();
            string line;
            int number = 0;
            while ((line = reader.ReadLine()) != null)
            {
                number++;
                List<string> words = Split(line.Trim());
                if (words.Count == 0 || words[0].StartsWith("#") || words[0] == "CADDRAWING") continue;
                try
                {
                    if (words[0] == "End") { block = null; continue; }
                    if (words[0] == "XData")
                    {
                        if (!xdata.ContainsKey(last)) xdata[last] = new ResultBuffer();
                        xdata[last].Add(new TypedValue(short.Parse(words[1], CultureInfo.InvariantCulture), words.Count > 2 ? words[2] : ""));
                        continue;
                    }
                    Type type = typeof(DBObject).Assembly.GetType(typeof(DBObject).Namespace + "." + words[0]);
                    if (type == null || !typeof(DBObject).IsAssignableFrom(type)) throw new FormatException("unknown object type " + words[0]);
                    var fields = words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(kv => kv[0], kv => kv.Length > 1 ? kv[1] : "");
                    DBObject o = Blank(type);
                    foreach (var kv in fields) Set(o, kv.Key, kv.Value, pending);
                    long handle = fields.TryGetValue("Handle", out string hex) ? long.Parse(hex, NumberStyles.HexNumber) : 0;

                    if (o is SymbolTableRecord record && !(o is BlockTableRecord && block != null))
                    {
                        SymbolTable table = o is BlockTableRecord ? db.BlockTable : o is LayerTableRecord ? (SymbolTable)db.LayerTable : db.RegAppTable;
                        table.Records.Add(record);
                        db.Register(record, table, handle);
                        if (o is BlockTableRecord b) block = b;
                    }
                    else if (o is AttributeReference attribute)
                    {
                        lastInsert.Attributes.Add(attribute);
                        db.Register(attribute, lastInsert, handle);
                    }
                    else
                    {
                        var entity = (Entity)o;
                        block.Entities.Add(entity);
                        db.Register(entity, block, handle);
                        if (o is BlockReference insert) lastInsert = insert;
                    }
                    last = o;
                }
                catch (Exception ex) when (!(ex is Runtime.Exception))
                {
                    throw new FormatException("line " + number + ": " + ex.Message, ex);
                }
            }
            foreach (var (insert, name) in pending) insert.BlockId = db.BlockTable[name];
            foreach (var kv in xdata) kv.Key.XData = kv.Value;
        }

        static void Set(DBObject o, string key, string value, List<(BlockReference, string)> pending)
        {
            if (key == "Handle") return;
            if (o is BlockReference br && key == "Block") { pending.Add((br, value)); return; }
            if (o is BlockReference br2 && key == "Transform") { br2.Transformation = Matrix3d.FromText(value); return; }
            if (o is Polyline pl && key == "Vertices") { pl.VertexText = value; return; }
            if (o is Table table && key == "Cells") { table.CellText = value; return; }
            PropertyInfo p = Persisted(o.GetType()).FirstOrDefault(x => x.Name == key) ?? throw new FormatException("no property " + key);
            Type t = p.PropertyType;
            p.SetValue(o, t == typeof(string) ? value : t == typeof(Point3d) ? Point3d.Parse(value)
                : t.IsEnum ? Enum.Parse(t, value) : Convert.ChangeType(value, t, CultureInfo.InvariantCulture));
        }
    }
}
