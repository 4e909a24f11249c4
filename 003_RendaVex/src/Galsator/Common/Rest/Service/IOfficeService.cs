using System.Collections.Generic;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;

namespace Galsator.Common.Rest.Service
{
    /// <summary>
    /// The document-management server's REST interface. Each call is one HTTP request, except
    /// where a cached answer is kept (settings, matters, entities). Failures reach the handlers
    /// given to OfficeServiceImpl.Init and are then thrown.
    /// </summary>
    public interface IOfficeService
    {
        #region Connection

        bool canConnect();
        bool validProxy();
        void UpdateSettings(string token, string url, ProxyParams proxy);

        /// <summary>
        /// Returns the token for the user and password, or null when the server refuses them.
        /// </summary>
        string Login(string userName, string password);

        User GetCurrentUser();
        Settings GetSettings();
        void ClearSettings();

        #endregion

        #region Matters and entities

        List<MatterType> GetMatterTypes();
        List<Filter> GetMatterFilters(MatterType matterType);
        List<Filter> GetEntityFilters();
        Page<Matter> GetMatters(MatterType matterType, Filter filter, int pageSize, int page);
        Page<Entity> GetEntities(Filter filter, int pageSize, int page);
        void ClearMatters();
        void ClearEntities();
        void removeMatter(string typeId, string filterId, string matterId);
        void removeEntity(string filterId, string entityId);

        #endregion

        #region Folders

        FolderObject GetFolder(string folderId);
        List<FolderObject> GetSubFolders(FolderObject parent);
        FolderObject CreateFolder(FolderObject parent, string name);

        #endregion

        #region Files

        List<FileObject> GetFiles(FolderObject folder);

        /// <summary>
        /// Returns null when the server holds no file with this id.
        /// </summary>
        FileObject GetFile(string id, bool withContent);

        FileObject UploadFile(FolderObject folder, string name, byte[] content);
        void UpdateFile(FileObject file);
        FileObject RenameFile(string fileId, string name);
        void DeleteFile(string fileId);
        FileObject CopyFile(string fileId, FolderObject target);
        FileObject MoveFile(string fileId, FolderObject target);
        void CheckOut(FileObject file);
        void CheckIn(FileCheckIn checkIn);
        void UndoCheckOut(string fileId);
        List<FileObject> GetVersions(string fileId);
        FileContent GetVersionContent(string fileId, int versionNumber);
        List<FileObject> SearchFiles(string name);
        List<FileObject> GetRecentFiles();
        List<FileObject> GetCheckedOutFiles();

        #endregion
    }
}
