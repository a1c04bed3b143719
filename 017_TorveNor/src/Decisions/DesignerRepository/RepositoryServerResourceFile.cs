/*
 * ORM-persisted repository resource file that also stores the file's time on the server and its
 * file path. Both are exposed through plain properties over ORM fields.
 */
using System;
using TorveNor.Data.ORMapper;

namespace Decisions.DesignerRepository
{
    public class RepositoryServerResourceFile : RepositoryResourceFile
    {
        [ORMField]
        private DateTime serverFileTime;

        [ORMField]
        private string filePath;

        public RepositoryServerResourceFile()
        {

        }

        public DateTime ServerFileTime
        {
            get { return serverFileTime; }
            set { serverFileTime = value; }
        }

        public string FilePath 
        { 
            get { return filePath; } 
            set { filePath = value; } 
        }
    }
}
