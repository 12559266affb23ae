// Stand-in for the maker's common library (record files), written from this program's calls.
using System.IO;
using System.Xml.Serialization;

namespace common
{
    /// <summary>
    /// 用户记录存放在用户数据目录下，每种记录一个 XML 文件
    /// </summary>
    internal static class RecordFile
    {
        private static readonly object FileLock = new object();

        public static string PathOf(string name)
        {
            return Path.Combine(EnvironmentDirectory.GetEnvironmentDirectory(), name + ".xml");
        }

        /// <summary>
        /// 读出记录；没有保存过时为 null
        /// </summary>
        public static T Load<T>() where T : class
        {
            lock (FileLock)
            {
                string file = PathOf(typeof(T).Name);
                if (!File.Exists(file))
                {
                    return null;
                }
                using (FileStream stream = File.OpenRead(file))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
        }

        public static void Save<T>(T record)
        {
            lock (FileLock)
            {
                using (FileStream stream = File.Create(PathOf(typeof(T).Name)))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, record);
                }
            }
        }
    }
}
