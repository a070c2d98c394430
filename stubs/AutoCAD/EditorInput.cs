// Stand-in for the AutoCAD .NET API: the editor (prompts and selections read from Console.In), selection filters and jigs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>Outcome of a prompt.</summary>
    public enum PromptStatus
    {
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    /// <summary>What a jig's sampler reports.</summary>
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2,
    }

    /// <summary>Input controls of a jig prompt.</summary>
    [Flags]
    public enum UserInputControls
    {
        NoZeroResponseAccepted = 32,
        NoNegativeResponseAccepted = 64,
        Accept3dCoordinates = 128,
    }

    /// <summary>Cursor shown by a jig prompt.</summary>
    public enum CursorType
    {
        Crosshair = 1,
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public delegate void PromptSelectionResultEventHandler(object sender, PromptSelectionResultEventArgs e);

    public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    /// <summary>Raised for each point the user gives.</summary>
    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs()
        {
        }
    }

    /// <summary>Carries the result of a finished selection prompt.</summary>
    public class PromptSelectionResultEventArgs : EventArgs
    {
        internal PromptSelectionResultEventArgs(PromptSelectionResult result)
        {
            Result = result;
        }

        public PromptSelectionResult Result { get; }
    }

    /// <summary>Objects added to a selection being made.</summary>
    public class SelectionAddedEventArgs : EventArgs
    {
        internal SelectionAddedEventArgs(SelectionSet selection)
        {
            Selection = selection;
        }

        public SelectionSet Selection { get; }
    }

    /// <summary>A keyword typed at a selection prompt (its global name).</summary>
    public class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input)
        {
            Input = input;
        }

        public string Input { get; }
    }

    /// <summary>Objects removed from a selection being made (the stand-in never removes any).</summary>
    public class SelectionRemovedEventArgs : EventArgs
    {
        internal SelectionRemovedEventArgs(SelectionSet selection)
        {
            Selection = selection;
        }

        public SelectionSet Selection { get; }
    }

    /// <summary>One keyword of a prompt.</summary>
    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
        }

        public string GlobalName { get; }

        public string LocalName { get; }

        public string DisplayName { get; }
    }

    /// <summary>The keywords a prompt accepts.</summary>
    public class KeywordCollection
    {
        private readonly List<Keyword> items = new List<Keyword>();

        internal KeywordCollection()
        {
        }

        /// <summary>Global name of the keyword taken on an empty answer.</summary>
        public string Default { get; set; }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(string globalName, string localName, string displayName)
        {
            items.Add(new Keyword(globalName, localName, displayName));
        }

        /// <summary>The keyword the input names: exactly by global or local name, else by a unique prefix ("_" = global).</summary>
        internal Keyword Match(string input)
        {
            bool global = input.StartsWith("_");
            string text = global ? input.Substring(1) : input;
            Keyword exact = items.FirstOrDefault(k => string.Equals(k.GlobalName, text, StringComparison.OrdinalIgnoreCase)
                || (!global && string.Equals(k.LocalName, text, StringComparison.OrdinalIgnoreCase)));
            if (exact != null || text.Length == 0)
            {
                return exact;
            }
            List<Keyword> prefixed = items.Where(k => (global ? k.GlobalName : k.LocalName)
                .StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
            return prefixed.Count == 1 ? prefixed[0] : null;
        }

        internal string Describe()
        {
            if (items.Count == 0)
            {
                return string.Empty;
            }
            string text = " [" + string.Join("/", items.Select(k => k.DisplayName)) + "]";
            Keyword byDefault = items.FirstOrDefault(k => k.GlobalName == Default);
            return byDefault != null ? text + " <" + byDefault.DisplayName + ">" : text;
        }
    }

    /// <summary>Common prompt options: message and keywords.</summary>
    public abstract class PromptOptions
    {
        protected PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        internal string FullMessage()
        {
            string message = Message ?? string.Empty;
            if (Keywords.Count == 0)
            {
                return message;
            }
            return message.TrimEnd().TrimEnd(':', '：') + Keywords.Describe() + ": ";
        }
    }

    /// <summary>Options of a point prompt.</summary>
    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message)
        {
        }
    }

    /// <summary>Options of a keyword prompt.</summary>
    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message)
        {
        }
    }

    /// <summary>Options of a string prompt.</summary>
    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message)
        {
        }
    }

    /// <summary>Options of a selection prompt.</summary>
    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>As in the host, a keyword typed at the prompt only raises this event, and the prompt goes on.</summary>
        public event SelectionTextInputEventHandler KeywordInput;

        internal void OnKeywordInput(object sender, string input)
        {
            KeywordInput?.Invoke(sender, new SelectionTextInputEventArgs(input));
        }
    }

    /// <summary>Result of a prompt.</summary>
    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    /// <summary>Result of a point prompt.</summary>
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    /// <summary>Result of a number or angle prompt.</summary>
    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>Result of a selection prompt.</summary>
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    /// <summary>The objects a selection gave.</summary>
    public class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(IEnumerable<ObjectId> ids)
        {
            this.ids = ids.ToArray();
        }

        public int Count
        {
            get { return ids.Length; }
        }

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])ids.Clone();
        }
    }

    /// <summary>
    /// Filters entities by DXF group: 0 entity type, 2 block name, 8 layer, 410 layout, 1001 XData application
    /// (AutoCAD wildcards, comma lists), grouped by -4 operators &lt;and/and&gt;, &lt;or/or&gt;, &lt;not/not&gt;,
    /// &lt;xor/xor&gt;. Other groups do not restrict.
    /// </summary>
    public sealed class SelectionFilter
    {
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = value == null ? new TypedValue[0] : (TypedValue[])value.Clone();
        }

        internal bool Matches(Entity entity, Transaction tr)
        {
            int position = 0;
            return Group(entity, tr, ref position, "and");
        }

        private bool Group(Entity entity, Transaction tr, ref int position, string op)
        {
            List<bool> results = new List<bool>();
            while (position < values.Length)
            {
                TypedValue tv = values[position++];
                if ((int)tv.TypeCode == -4)
                {
                    string text = Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
                    if (text.StartsWith("<"))
                    {
                        results.Add(Group(entity, tr, ref position, text.Substring(1)));
                    }
                    else if (text.EndsWith(">"))
                    {
                        break;
                    }
                    continue;
                }
                results.Add(Test(entity, tr, (int)tv.TypeCode, Convert.ToString(tv.Value, CultureInfo.InvariantCulture)));
            }
            switch (op)
            {
                case "or":
                    return results.Any(r => r);
                case "xor":
                    return results.Count(r => r) == 1;
                case "not":
                    return !results.All(r => r);
                default:
                    return results.All(r => r);
            }
        }

        private static bool Test(Entity entity, Transaction tr, int code, string pattern)
        {
            switch (code)
            {
                case 0:
                    return WildcardMatch(entity.GetRXClass().DxfName, pattern);
                case 2:
                    BlockReference reference = entity as BlockReference;
                    return reference != null && WildcardMatch(reference.Name, pattern);
                case 8:
                    return WildcardMatch(entity.Layer, pattern);
                case 410:
                    BlockTableRecord owner = entity.OwnerId.IsNull ? null : tr.GetObject(entity.OwnerId, OpenMode.ForRead) as BlockTableRecord;
                    string layout = owner == null ? string.Empty
                        : string.Equals(owner.Name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase) ? "Model" : owner.Name;
                    return WildcardMatch(layout, pattern);
                case 1001:
                    return pattern.Split(',').Any(app => app.Trim() == "*"
                        ? entity.XData != null
                        : entity.GetXDataForApplication(app.Trim()) != null);
                default:
                    return true;
            }
        }

        /// <summary>AutoCAD wildcards: * any, ? one char, # digit, @ letter, ~ (first) not, ` escape, comma = or.</summary>
        internal static bool WildcardMatch(string value, string patterns)
        {
            value = value ?? string.Empty;
            List<StringBuilder> regexes = new List<StringBuilder> { new StringBuilder() };
            List<bool> negated = new List<bool> { false };
            string text = patterns ?? string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                StringBuilder current = regexes[regexes.Count - 1];
                if (c == '`' && i + 1 < text.Length)
                {
                    current.Append(Regex.Escape(text[++i].ToString()));
                }
                else if (c == ',')
                {
                    regexes.Add(new StringBuilder());
                    negated.Add(false);
                }
                else if (c == '~' && current.Length == 0 && !negated[negated.Count - 1])
                {
                    negated[negated.Count - 1] = true;
                }
                else
                {
                    current.Append(c == '*' ? ".*" : c == '?' ? "." : c == '#' ? "[0-9]" : c == '@' ? "[A-Za-z]" : Regex.Escape(c.ToString()));
                }
            }
            for (int i = 0; i < regexes.Count; i++)
            {
                bool match = Regex.IsMatch(value, "^" + regexes[i] + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match != negated[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>Common jig prompt options.</summary>
    public abstract class JigPromptOptions
    {
        protected JigPromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public UserInputControls UserInputControls { get; set; }
    }

    /// <summary>Jig prompt options with a base point and cursor.</summary>
    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions(string message) : base(message)
        {
        }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public CursorType Cursor { get; set; }
    }

    /// <summary>Options of a jig point prompt.</summary>
    public class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions() : base(null)
        {
        }

        public JigPromptPointOptions(string message) : base(message)
        {
        }
    }

    /// <summary>Options of a jig angle prompt.</summary>
    public class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions() : base(null)
        {
        }

        public double DefaultValue { get; set; }
    }

    /// <summary>What a jig's sampler asks: one answer line per drag, read on the first request.</summary>
    public sealed class JigPrompts
    {
        private readonly Editor editor;
        private string line;

        internal JigPrompts(Editor editor)
        {
            this.editor = editor;
        }

        /// <summary>Whether the sampler asked for input (and a line was read).</summary>
        internal bool Asked { get; private set; }

        /// <summary>The status of the answer line.</summary>
        internal PromptStatus Status { get; private set; } = PromptStatus.OK;

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            string text = Read(options.Message);
            Point3d point;
            if (text == null)
            {
                return new PromptPointResult(PromptStatus.Cancel, null, options.BasePoint);
            }
            if (!Editor.TryParsePoint(text, out point))
            {
                Status = PromptStatus.Error;
                return new PromptPointResult(PromptStatus.Error, text, options.BasePoint);
            }
            editor.OnPointMonitor();
            return new PromptPointResult(PromptStatus.OK, text, point);
        }

        /// <summary>An angle typed in degrees, or a point whose direction from the base point is taken.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            string text = Read(options.Message);
            double angle;
            Point3d point;
            if (text == null)
            {
                return new PromptDoubleResult(PromptStatus.Cancel, null, options.DefaultValue);
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out angle))
            {
                // A typed number is read as degrees counter-clockwise from the X axis; the
                // drawing's angle base, direction and angular units are not consulted as they are
                // in AutoCAD.
                angle = angle * Math.PI / 180.0;
            }
            else if (Editor.TryParsePoint(text, out point))
            {
                editor.OnPointMonitor();
                angle = Math.Atan2(point.Y - options.BasePoint.Y, point.X - options.BasePoint.X);
            }
            else
            {
                Status = PromptStatus.Error;
                return new PromptDoubleResult(PromptStatus.Error, text, options.DefaultValue);
            }
            angle %= 2 * Math.PI;
            return new PromptDoubleResult(PromptStatus.OK, text, angle < 0 ? angle + 2 * Math.PI : angle);
        }

        /// <summary>Reads the answer line once; null (and Status Cancel) for an empty line or end of input.</summary>
        internal string Read(string message)
        {
            if (!Asked)
            {
                Asked = true;
                editor.WriteMessage(message ?? string.Empty);
                line = Editor.ReadAnswer();
                if (line == null)
                {
                    Status = PromptStatus.Cancel;
                }
            }
            return line;
        }
    }

    /// <summary>An interactive drag: the editor calls the sampler, then updates or draws.</summary>
    public abstract class Jig
    {
        internal Jig()
        {
        }

        internal abstract SamplerStatus Sample(JigPrompts prompts);

        internal abstract void Apply();
    }

    /// <summary>A jig that drags one entity.</summary>
    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity)
        {
            Entity = entity;
        }

        protected Entity Entity { get; }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        protected abstract bool Update();

        internal override SamplerStatus Sample(JigPrompts prompts)
        {
            return Sampler(prompts);
        }

        internal override void Apply()
        {
            Update();
        }
    }

    /// <summary>A jig that draws its own preview.</summary>
    public abstract class DrawJig : Jig
    {
        protected DrawJig()
        {
        }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        protected abstract bool WorldDraw(GraphicsInterface.WorldDraw draw);

        internal override SamplerStatus Sample(JigPrompts prompts)
        {
            return Sampler(prompts);
        }

        internal override void Apply()
        {
            WorldDraw(new GraphicsInterface.WorldDraw());
        }
    }

    /// <summary>
    /// The command line of a document: messages go to Console.Out, every prompt and drag reads one line of
    /// Console.In; selections resolve hexadecimal handles or search the current space.
    /// </summary>
    public sealed class Editor
    {
        private ObjectId[] implied = new ObjectId[0];
        /// <summary>
        /// The view lives only in these fields and starts as a 420 by 297 window centred at (210,
        /// 148.5); nothing zooms or redraws, and SetCurrentView only stores the centre, height and
        /// width it is given.
        /// </summary>
        private Point2d viewCenter = new Point2d(210.0, 148.5);
        private double viewHeight = 297.0;
        private double viewWidth = 420.0;

        internal Editor(Document document)
        {
            Document = document;
        }

        public event PointMonitorEventHandler PointMonitor;
        public event PromptSelectionResultEventHandler PromptedForSelection;
        public event SelectionAddedEventHandler SelectionAdded;

        public Document Document { get; }

        /// <summary>
        /// The UCS is fixed to the world system and cannot be set, unlike AutoCAD, where this
        /// property is settable.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get; } = Matrix3d.Identity;

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        public PromptPointResult GetPoint(string message)
        {
            return GetPoint(new PromptPointOptions(message));
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            WriteMessage(options.FullMessage());
            string text = ReadAnswer();
            Point3d point;
            if (text == null)
            {
                // The stub has no None status, so an empty line or end of input gives Cancel, or
                // the default keyword as a Keyword result.
                return string.IsNullOrEmpty(options.Keywords.Default)
                    ? new PromptPointResult(PromptStatus.Cancel, null, Point3d.Origin)
                    : new PromptPointResult(PromptStatus.Keyword, options.Keywords.Default, Point3d.Origin);
            }
            Keyword keyword = options.Keywords.Match(text);
            if (keyword != null)
            {
                return new PromptPointResult(PromptStatus.Keyword, keyword.GlobalName, Point3d.Origin);
            }
            // Unreadable input returns Error at once, where AutoCAD reports the invalid point and
            // prompts again.
            if (!TryParsePoint(text, out point))
            {
                return new PromptPointResult(PromptStatus.Error, text, Point3d.Origin);
            }
            OnPointMonitor();
            return new PromptPointResult(PromptStatus.OK, text, point);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            WriteMessage(options.FullMessage());
            string text = ReadAnswer();
            if (text == null)
            {
                return string.IsNullOrEmpty(options.Keywords.Default)
                    ? new PromptResult(PromptStatus.Cancel, null)
                    : new PromptResult(PromptStatus.OK, options.Keywords.Default);
            }
            Keyword keyword = options.Keywords.Match(text);
            // An unknown keyword returns Error here instead of prompting again as AutoCAD does.
            return keyword != null ? new PromptResult(PromptStatus.OK, keyword.GlobalName) : new PromptResult(PromptStatus.Error, text);
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            WriteMessage(options.FullMessage());
            string text = ReadAnswer();
            // The whole trimmed line is the answer, spaces included, and an empty line gives
            // Cancel; AutoCAD ends the input at a space unless spaces are allowed, and answers an
            // empty entry with OK and an empty string.
            return text == null ? new PromptResult(PromptStatus.Cancel, null) : new PromptResult(PromptStatus.OK, text);
        }

        public PromptSelectionResult GetSelection()
        {
            return GetSelection(new PromptSelectionOptions(), null);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            return GetSelection(options, null);
        }

        /// <summary>Reads hexadecimal handles separated by blanks; unknown, erased and filtered-out objects are skipped.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            WriteMessage(options.MessageForAdding ?? "\nSelect objects: ");
            string text = ReadAnswer();
            Keyword keyword;
            while (text != null && (keyword = options.Keywords.Match(text)) != null)
            {
                options.OnKeywordInput(this, keyword.GlobalName);
                text = ReadAnswer();
            }
            PromptSelectionResult result;
            if (text == null)
            {
                result = new PromptSelectionResult(PromptStatus.Cancel, null);
            }
            else
            {
                Database db = Document.Database;
                List<ObjectId> ids = new List<ObjectId>();
                foreach (string token in text.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    long handle;
                    if (!long.TryParse(token, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle))
                    {
                        continue;
                    }
                    try
                    {
                        ids.Add(db.GetObjectId(false, new Handle(handle), 0));
                    }
                    catch (System.Exception)
                    {
                        // An unknown handle selects nothing.
                    }
                }
                result = Collect(tr => ids, filter, null);
                if (result.Value != null)
                {
                    SelectionAdded?.Invoke(this, new SelectionAddedEventArgs(result.Value));
                }
            }
            PromptedForSelection?.Invoke(this, new PromptSelectionResultEventArgs(result));
            return result;
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            // Only the current space is searched, whereas AutoCAD's SelectAll takes entities from
            // every layout unless a group 410 filter limits it.
            return Collect(CurrentSpace, filter, null);
        }

        public PromptSelectionResult SelectImplied()
        {
            return Collect(tr => implied, null, null);
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = selectedObjects == null ? new ObjectId[0] : (ObjectId[])selectedObjects.Clone();
            Document.OnImpliedSelectionChanged();
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2)
        {
            return SelectWindow(pt1, pt2, null);
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            // Window and crossing searches here cover the whole current space, whatever the view
            // shows and whatever layers are visible, whereas AutoCAD only finds objects visible in
            // the current view.
            return Collect(CurrentSpace, filter, e => Extents(e, pt1, pt2, false));
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            return Collect(CurrentSpace, filter, e => Extents(e, pt1, pt2, true));
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter, bool forceSubEntitySelection)
        {
            // The sub-entity flag is ignored.
            return SelectCrossingWindow(pt1, pt2, filter);
        }

        /// <summary>Runs a jig on one answer line: the sampler gets it; OK or NoChange then updates (or draws) and gives OK.</summary>
        public PromptResult Drag(Jig jig)
        {
            JigPrompts prompts = new JigPrompts(this);
            SamplerStatus sampled = jig.Sample(prompts);
            string text = prompts.Read(string.Empty);
            if (prompts.Status != PromptStatus.OK)
            {
                return new PromptResult(prompts.Status, text);
            }
            if (sampled == SamplerStatus.Cancel)
            {
                return new PromptResult(PromptStatus.Cancel, text);
            }
            // Apply runs after NoChange as well, so Update or WorldDraw is still called; AutoCAD
            // skips the update when the sampler reports no change.
            jig.Apply();
            return new PromptResult(PromptStatus.OK, text);
        }

        public ViewTableRecord GetCurrentView()
        {
            ViewTableRecord view = new ViewTableRecord();
            view.CenterPoint = viewCenter;
            view.Height = viewHeight;
            view.Width = viewWidth;
            return view;
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            viewCenter = value.CenterPoint;
            viewHeight = value.Height;
            viewWidth = value.Width;
        }

        internal void OnPointMonitor()
        {
            PointMonitor?.Invoke(this, new PointMonitorEventArgs());
        }

        /// <summary>One line of Console.In, trimmed; null for an empty line or end of input.</summary>
        internal static string ReadAnswer()
        {
            string line = Console.In.ReadLine();
            line = line?.Trim();
            return string.IsNullOrEmpty(line) ? null : line;
        }

        /// <summary>Parses "x,y" or "x,y,z".</summary>
        internal static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            // Only absolute coordinates written as invariant-culture numbers are read, so
            // AutoCAD's relative (@) and polar (<) input is not understood and, for example,
            // "@10,0" fails.
            string[] parts = text.Split(',');
            double[] values = new double[3];
            if (parts.Length < 2 || parts.Length > 3)
            {
                return false;
            }
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return false;
                }
            }
            point = new Point3d(values[0], values[1], values[2]);
            return true;
        }

        private IEnumerable<ObjectId> CurrentSpace(Transaction tr)
        {
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(Document.Database.CurrentSpaceId, OpenMode.ForRead);
            List<ObjectId> ids = new List<ObjectId>();
            foreach (ObjectId id in space)
            {
                ids.Add(id);
            }
            return ids;
        }

        /// <summary>Whether the entity's extents lie inside (window) or touch (crossing) the XY box of two corners.</summary>
        private static bool Extents(Entity entity, Point3d pt1, Point3d pt2, bool crossing)
        {
            Extents3d ext;
            try
            {
                ext = entity.GeometricExtents;
            }
            catch (System.Exception)
            {
                return false;
            }
            double minX = Math.Min(pt1.X, pt2.X), maxX = Math.Max(pt1.X, pt2.X);
            double minY = Math.Min(pt1.Y, pt2.Y), maxY = Math.Max(pt1.Y, pt2.Y);
            if (crossing)
            {
                // Crossing compares only the XY extents box and ignores Z, so a diagonal line
                // whose box touches the window is selected even when the line itself passes beside
                // it; AutoCAD tests the geometry itself.
                return ext.MaxPoint.X >= minX && ext.MinPoint.X <= maxX && ext.MaxPoint.Y >= minY && ext.MinPoint.Y <= maxY;
            }
            return ext.MinPoint.X >= minX && ext.MaxPoint.X <= maxX && ext.MinPoint.Y >= minY && ext.MaxPoint.Y <= maxY;
        }

        /// <summary>The live entities among the ids that pass the test and the filter; Error when none.</summary>
        private PromptSelectionResult Collect(Func<Transaction, IEnumerable<ObjectId>> source, SelectionFilter filter, Func<Entity, bool> test)
        {
            List<ObjectId> selected = new List<ObjectId>();
            using (Transaction tr = Document.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in source(tr))
                {
                    if (id.IsNull || id.IsErased || selected.Contains(id))
                    {
                        continue;
                    }
                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    if (entity != null && (test == null || test(entity)) && (filter == null || filter.Matches(entity, tr)))
                    {
                        selected.Add(id);
                    }
                }
                tr.Commit();
            }
            return selected.Count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }
    }
}
