// Stand-in for Aspose.Email.Storage.Pst (a paid library): a "store" is one plain XML file at the
// store's path: <store name=".."><folder name="" class=""> (the root) holding nested <folder>s and
// <item>s (see Mapi.cs). Every change is written through to the file at once.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public partial class PersonalStorage : IDisposable
    {
        string path;
        internal XDocument Doc;

        public static PersonalStorage FromFile(string path)
        {
            using (var f = File.OpenRead(path))
                return new PersonalStorage { path = path, Doc = XDocument.Load(f) };
        }

        /// <summary>
        /// The version argument is ignored: the stub writes an XML store with one empty root
        /// folder, not a Unicode PST file.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            var s = new PersonalStorage { path = path, Doc = new XDocument(new XElement("store", new XAttribute("name", ""),
                new XElement("folder", new XAttribute("name", ""), new XAttribute("class", "")))) };
            s.Save();
            return s;
        }

        internal void Save()
        {
            using (var f = File.Create(path)) Doc.Save(f);
        }

        public StoreInfo Store { get { return new StoreInfo { pst = this }; } }
        public FolderInfo RootFolder { get { return new FolderInfo(this, Doc.Root.Element("folder")); } }
        public MapiMessage ExtractMessage(MessageInfo messageInfo) { return MapiMessage.FromXml(messageInfo.X); }
        public MapiAttachmentCollection ExtractAttachments(MessageInfo messageInfo) { return ExtractMessage(messageInfo).Attachments; }
        /// <summary>
        /// Dispose does nothing in this stub, since each change is already written to the file,
        /// whereas Aspose's PersonalStorage releases the open store file here.
        /// </summary>
        public void Dispose() { }
    }

    public partial class StoreInfo
    {
        internal PersonalStorage pst;
        public void ChangeDisplayName(string name) { pst.Doc.Root.SetAttributeValue("name", name); pst.Save(); }
    }

    public partial class FolderInfo
    {
        readonly PersonalStorage pst;
        readonly XElement x;
        internal FolderInfo(PersonalStorage pst, XElement x) { this.pst = pst; this.x = x; }

        public string DisplayName { get { return (string)x.Attribute("name") ?? ""; } }
        public string ContainerClass { get { return (string)x.Attribute("class") ?? ""; } }
        public int ContentCount { get { return x.Elements("item").Count(); } }
        public bool HasSubFolders { get { return x.Elements("folder").Any(); } }

        public FolderInfoCollection GetSubFolders()
        {
            var c = new FolderInfoCollection();
            c.AddRange(x.Elements("folder").Select(e => new FolderInfo(pst, e)));
            return c;
        }

        /// <summary>The subfolder with this display name, or null.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            var e = x.Elements("folder").FirstOrDefault(f => (string)f.Attribute("name") == name);
            return e == null ? null : new FolderInfo(pst, e);
        }

        public FolderInfo AddSubFolder(string name) { return AddSubFolder(name, "IPF.Note"); }

        /// <summary>Adds a subfolder; a name already there throws (ConvertPstToNewPst then tries another).</summary>
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (GetSubFolder(name) != null) throw new InvalidOperationException("Folder already exists: " + name);
            var e = new XElement("folder", new XAttribute("name", name), new XAttribute("class", containerClass));
            x.Add(e);
            pst.Save();
            return new FolderInfo(pst, e);
        }

        /// <summary>All items of the folder.</summary>
        public MessageInfoCollection GetContents(bool all) { return GetContents(0, int.MaxValue); }

        public MessageInfoCollection GetContents(int start, int count)
        {
            var c = new MessageInfoCollection();
            c.AddRange(x.Elements("item").Skip(start).Take(count).Select(e => new MessageInfo { X = e }));
            return c;
        }

        /// <summary>Adds the message as an item and returns its id.</summary>
        public string AddMessage(MapiMessage message)
        {
            string id = Guid.NewGuid().ToString("N");
            var e = message.ToXml();
            e.SetAttributeValue("id", id);
            x.Add(e);
            pst.Save();
            return id;
        }

        /// <summary>The display names from the root down, each after a backslash.</summary>
        public string RetrieveFullPath()
        {
            return string.Concat(x.AncestorsAndSelf("folder").Reverse().Skip(1).Select(f => "\\" + (string)f.Attribute("name")));
        }
    }

    public partial class MessageInfo { internal XElement X; }
    public partial class MessageInfoCollection : System.Collections.Generic.List<MessageInfo> { }
    public partial class FolderInfoCollection : System.Collections.Generic.List<FolderInfo> { }
}
