// Stand-in for the Domino COM classes of IBM Notes (a host program, not rebuilt): a database is an
// XML file at the path it is created with, rewritten on every change, holding its access list and
// each saved document with its items, its folder and its embedded files (name and base64 bytes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Domino
{
    public enum ACLLEVEL { ACLLEVEL_READER }
    public enum EOL_TYPE { EOL_NONE }
    public enum MIME_ENCODING { ENC_IDENTITY_8BIT }
    public enum EMBED_TYPE { EMBED_ATTACHMENT }

    public interface NotesSession
    {
        void Initialize(string password);
        string NotesVersion { get; }
        NotesDatabase GetDatabase(string server, string dbfile, bool createOnFail);
        NotesStream CreateStream();
    }

    public class NotesSessionClass : NotesSession
    {
        /// <summary>
        /// The password is ignored and the call never fails here, unlike Notes, which checks it
        /// against the user's ID file.
        /// </summary>
        public void Initialize(string password) { }
        /// <summary>
        /// A fixed version string, whatever Notes is installed.
        /// </summary>
        public string NotesVersion { get { return "9.0.1"; } }
        // Templates are not read: any name opens, and a database made from it starts empty.
        public NotesDatabase GetDatabase(string server, string dbfile, bool createOnFail) { return new NotesDatabase(dbfile); }
        public NotesStream CreateStream() { return new NotesStream(); }
    }

    public class NotesDatabase
    {
        readonly string path;
        readonly List<string[]> acl = new List<string[]>();
        readonly List<NotesDocument> documents = new List<NotesDocument>();

        internal NotesDatabase(string path) { this.path = path; }

        public NotesDatabase CreateFromTemplate(string server, string dbfile, bool inherit, int maxsize)
        {
            NotesDatabase db = new NotesDatabase(dbfile);
            db.Write();
            return db;
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
            acl.Add(new[] { name, level.ToString() });
            Write();
        }

        public NotesDocument CreateDocument() { return new NotesDocument(this); }

        internal void Saved(NotesDocument doc)
        {
            if (!documents.Contains(doc))
                documents.Add(doc);
            Write();
        }

        internal void Write()
        {
            new XDocument(new XElement("database",
                acl.Select(a => new XElement("acl", new XAttribute("name", a[0]), new XAttribute("level", a[1]))),
                documents.Select(d => d.ToXml()))).Save(path);
        }
    }

    public class NotesItem
    {
        internal string Name, Type, ContentType, Text;
        internal List<NotesEmbeddedObject> Embedded = new List<NotesEmbeddedObject>();

        internal XElement ToXml()
        {
            return new XElement("item", new XAttribute("name", Name), Type == null ? null : new XAttribute("type", Type),
                ContentType == null ? null : new XAttribute("contenttype", ContentType),
                Embedded.Select(o => new XElement("file", new XAttribute("name", o.Name), Convert.ToBase64String(o.Data))), Text);
        }
    }

    public class NotesDocument
    {
        readonly NotesDatabase db;
        readonly List<NotesItem> items = new List<NotesItem>();
        string folder;

        internal NotesDocument(NotesDatabase db) { this.db = db; }

        NotesItem NewItem(string name, string type, string text)
        {
            items.RemoveAll(i => i.Name == name);
            NotesItem item = new NotesItem { Name = name, Type = type, Text = text };
            items.Add(item);
            return item;
        }

        public NotesItem ReplaceItemValue(string name, object value)
        {
            return NewItem(name, null, value is DateTime ? ((DateTime)value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Always true, and no form is evaluated, whereas Notes runs the document's form formulas
        /// and can give false.
        /// </summary>
        public bool ComputeWithForm(bool doDataTypes, bool raiseError) { return true; }

        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            db.Saved(this);
            return true;
        }

        public void PutInFolder(string name, bool createOnFail)
        {
            folder = name;
            db.Saved(this);
        }

        public NotesMIMEEntity CreateMIMEEntity(string name) { return new NotesMIMEEntity(NewItem(name, "mime", "")); }

        public NotesRichTextItem CreateRichTextItem(string name) { return new NotesRichTextItem(NewItem(name, "richtext", null)); }

        internal XElement ToXml()
        {
            return new XElement("document", folder == null ? null : new XAttribute("folder", folder), items.Select(i => i.ToXml()));
        }
    }

    public class NotesStream
    {
        internal StringBuilder Text = new StringBuilder();

        public int WriteText(string text, EOL_TYPE eol)
        {
            Text.Append(text);
            return Encoding.UTF8.GetByteCount(text);
        }
    }

    public class NotesMIMEEntity
    {
        readonly NotesItem item;
        internal NotesMIMEEntity(NotesItem item) { this.item = item; }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            item.ContentType = contentType;
            item.Text = stream.Text.ToString();
        }
    }

    public class NotesEmbeddedObject
    {
        internal string Name;
        internal byte[] Data;
    }

    public class NotesRichTextItem
    {
        readonly NotesItem item;
        internal NotesRichTextItem(NotesItem item) { this.item = item; }

        public object EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            NotesEmbeddedObject o = new NotesEmbeddedObject { Name = Path.GetFileName(source), Data = File.ReadAllBytes(source) };
            item.Embedded.Add(o);
            return o;
        }
    }
}
