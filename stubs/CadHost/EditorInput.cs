// Stand-in for the CAD host's editor API (Bricscad.EditorInput): prompts read the host's next
// input line, messages go to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CadHost;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Bricscad.EditorInput
{
    public enum PromptStatus { None = 5000, OK = 5100, Cancel = -5002, Error = -5001 }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<Type> allowed = new List<Type>();
        internal string rejectMessage = "";

        public PromptEntityOptions(string message) : base(message) { }

        public void SetRejectMessage(string message) { rejectMessage = message; }

        public void AddAllowedClass(Type type, bool exactMatch) { allowed.Add(type); }
    }

    public class PromptSelectionOptions
    {
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool ForceSubSelections { get; set; }
        public string MessageForAdding { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, null) { ObjectId = id; }

        public ObjectId ObjectId { get; }
    }

    public class SelectedSubObject
    {
        internal SelectedSubObject(FullSubentityPath path) { FullSubentityPath = path; }

        public FullSubentityPath FullSubentityPath { get; }
    }

    public class SelectedObject
    {
        private readonly SelectedSubObject[] subentities;

        internal SelectedObject(ObjectId id, params SelectedSubObject[] subentities) { ObjectId = id; this.subentities = subentities; }

        public ObjectId ObjectId { get; }

        public SelectedSubObject[] GetSubentities() => subentities;
    }

    public class SelectionSet
    {
        private readonly List<SelectedObject> objects;

        internal SelectionSet(IEnumerable<SelectedObject> objects) { this.objects = objects.ToList(); }

        public int Count => objects.Count;

        public SelectedObject this[int index] => objects[index];

        public ObjectId[] GetObjectIds() => objects.Select(o => o.ObjectId).ToArray();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { Values = values; }

        internal TypedValue[] Values { get; }
    }

    public class Editor
    {
        private readonly Database database;

        internal Editor(Database database) { this.database = database; }

        public ObjectId ActiveViewportId => database.ActiveViewportId;

        public void WriteMessage(string message) => Host.Print(message);

        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Host.Prompt(options.Message);
            return line == null ? new PromptResult(PromptStatus.Cancel, "") : new PromptResult(PromptStatus.OK, line);
        }

        /// <summary>
        /// Reads an entity's handle; an empty line cancels, an entity of a class not allowed is
        /// rejected and asked again.
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Host.Prompt(options.Message);
                if (string.IsNullOrEmpty(line)) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                DBObject picked = Find(line);
                if (picked is Entity && (options.allowed.Count == 0 || options.allowed.Any(t => t.IsInstanceOfType(picked))))
                    return new PromptEntityResult(PromptStatus.OK, picked.ObjectId);
                WriteMessage(picked is Entity ? "\n" + options.rejectMessage + "\n" : "\nNo entity " + line + "\n");
            }
        }

        /// <summary>
        /// Reads one pick as a handle, followed by a face number for a sub-selection.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            while (true)
            {
                string line = Host.Prompt(options.MessageForAdding);
                if (string.IsNullOrEmpty(line)) return new PromptSelectionResult(PromptStatus.Cancel, null);
                string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                DBObject picked = Find(parts[0]);
                if (!(picked is Entity))
                {
                    WriteMessage("\nNo entity " + parts[0] + "\n");
                    continue;
                }
                int face = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
                SubentityId subentity = new SubentityId(face > 0 ? SubentityType.Face : SubentityType.Null, new IntPtr(face));
                SelectedSubObject sub = new SelectedSubObject(new FullSubentityPath(new[] { picked.ObjectId }, subentity));
                return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(new[] { new SelectedObject(picked.ObjectId, sub) }));
            }
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            string dxfName = filter.Values.Where(v => v.TypeCode == 0).Select(v => v.Value.ToString()).FirstOrDefault();
            List<SelectedObject> found = database.Objects.OfType<Entity>()
                .Where(e => dxfName == null || string.Equals(e.DxfName, dxfName, StringComparison.OrdinalIgnoreCase))
                .Select(e => new SelectedObject(e.ObjectId)).ToList();
            return found.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(found));
        }

        public void SetImpliedSelection(ObjectId[] ids) { }

        public void SetCurrentView(ViewTableRecord view) => Host.Print("\nView " + view.Name + " is current\n");

        public void UpdateTiledViewportsFromDatabase() { }

        private DBObject Find(string handle)
        {
            long value;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return null;
            return database.Objects.FirstOrDefault(o => o.ObjectId.Handle.Value == value);
        }
    }
}
