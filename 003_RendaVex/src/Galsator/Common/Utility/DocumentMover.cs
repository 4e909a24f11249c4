using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;

namespace Galsator.Common.Utility
{
    public class DocumentMover
    {
        /// <summary>
        /// Copies the documents into target, or moves them when cut is set or they were dragged
        /// inside the add-in. Failures are listed in one warning; reload(node) runs afterwards.
        /// </summary>
        public void moveDocuments(IOfficeService officeService, List<FileObject> documents, FolderObject target,
            bool cut, Action<TreeNode> reload, TreeNode node, bool dragged = false)
        {
            if (target == null)
                return;
            var move = cut || dragged;
            var failures = "";
            foreach (var document in documents)
            {
                if (move && document.FolderId == target.Id)
                    continue;
                try
                {
                    if (move)
                        officeService.MoveFile(document.Id, target);
                    else
                        officeService.CopyFile(document.Id, target);
                }
                catch (Exception e)
                {
                    Global.HandleError(e);
                    failures += "- " + document.Name + " - " + e.Message + "\n";
                }
            }
            if (failures != "")
                Global.ShowWarning("The following documents could not be " + (move ? "moved" : "copied") + ":\n\n" + failures);
            reload(node);
        }
    }
}
