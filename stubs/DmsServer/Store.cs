// Stand-in for the document-management server that the RendaVex add-in (Galsator library) talks
// to: the data it keeps. Matter types, filters, matters, entities, folders, files with their
// versions and check-out state, and users are held in memory, seeded from a JSON data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace DmsServer
{
    public class UserRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        [JsonIgnore]
        public List<string> Recent { get; } = new List<string>();
    }

    public class MatterTypeRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class FilterRecord
    {
        public string Id { get; set; }
        public string TypeId { get; set; }
        public string Name { get; set; }
        public bool Removable { get; set; }
        public List<string> MemberIds { get; set; } = new List<string>();
    }

    public class MatterRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TypeId { get; set; }
        public string FolderId { get; set; }
    }

    public class EntityRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FolderId { get; set; }
    }

    public class FolderRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class VersionRecord
    {
        public int Number { get; set; }
        public byte[] Content { get; set; }
        public string Comment { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public class FileRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FolderId { get; set; }
        public string Author { get; set; }
        public string Category { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>Seed text of the first version.</summary>
        public string Text { get; set; }
        public string CheckedOutById { get; set; }
        public DateTime? CheckedOutOn { get; set; }
        public List<VersionRecord> Versions { get; set; } = new List<VersionRecord>();

        [JsonIgnore]
        public VersionRecord Current
        {
            get { return Versions.Last(); }
        }
    }

    public class Store
    {
        public Dictionary<string, object> Settings { get; set; } = new Dictionary<string, object>();
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<MatterTypeRecord> MatterTypes { get; set; } = new List<MatterTypeRecord>();
        public List<FilterRecord> MatterFilters { get; set; } = new List<FilterRecord>();
        public List<FilterRecord> EntityFilters { get; set; } = new List<FilterRecord>();
        public List<MatterRecord> Matters { get; set; } = new List<MatterRecord>();
        public List<EntityRecord> Entities { get; set; } = new List<EntityRecord>();
        public List<FolderRecord> Folders { get; set; } = new List<FolderRecord>();
        public List<FileRecord> Files { get; set; } = new List<FileRecord>();

        private int nextId = 1000;

        public static Store Load(string dataFile)
        {
            var store = JsonConvert.DeserializeObject<Store>(System.IO.File.ReadAllText(dataFile));
            foreach (var file in store.Files.Where(f => f.Versions.Count == 0))
            {
                file.Versions.Add(new VersionRecord
                {
                    Number = 1,
                    Content = System.Text.Encoding.UTF8.GetBytes(file.Text ?? ""),
                    CreatedBy = file.Author,
                    CreatedOn = file.CreatedOn
                });
            }
            return store;
        }

        public string NewId(string prefix)
        {
            return prefix + (++nextId);
        }

        public bool Flag(string name)
        {
            object value;
            return Settings.TryGetValue(name, out value) && value is bool && (bool)value;
        }

        public UserRecord User(string id)
        {
            return Users.FirstOrDefault(u => u.Id == id);
        }

        public FolderRecord Folder(string id)
        {
            return Folders.FirstOrDefault(f => f.Id == id);
        }

        public FileRecord File(string id)
        {
            return Files.FirstOrDefault(f => f.Id == id);
        }
    }
}
