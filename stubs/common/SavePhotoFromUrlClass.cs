// Stand-in for the maker's common library (SavePhotoFromUrlClass), written from this program's calls.
using System.IO;

namespace common
{
    /// <summary>
    /// 从网上取回课件的预览图片
    /// </summary>
    public class SavePhotoFromUrlClass
    {
        public void SavePhotoFromUrl(string fileName, string url)
        {
            new FileDownLoad(url, Path.GetDirectoryName(fileName), Path.GetFileName(fileName)).DownLoad();
        }
    }
}
