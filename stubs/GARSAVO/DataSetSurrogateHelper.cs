// Stand-in for the maker's utilities library (GARSAVO.LM.Utilities), written from this program's calls.
using System.Data;
using System.IO;
using System.IO.Compression;

namespace GARSAVO.LM.Utilities.Helpers
{
    public static class DataSetSurrogateHelper
    {
        /// <summary>
        /// 服务返回的数据：DataSet 的 XML（含内联架构）经 gzip 压缩
        /// </summary>
        public static DataSet GetDataSetFromGZipBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            DataSet ds = new DataSet();
            using (GZipStream stream = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            {
                ds.ReadXml(stream, XmlReadMode.ReadSchema);
            }
            return ds;
        }
    }
}
