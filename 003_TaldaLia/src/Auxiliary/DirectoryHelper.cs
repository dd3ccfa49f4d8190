using System;

namespace TaldaLia.Auxiliary
{
    static class DirectoryHelper
    {
        public static string GetCommonAppDataFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        public static string GetCommonDocumentsFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        }
    }
}
