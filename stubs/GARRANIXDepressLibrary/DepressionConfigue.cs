// Stand-in for the maker's unpack library GARRANIXDepressLibrary (DepressionConfigue), written from this program's calls.
using System;
using System.Collections.Generic;
using common;
using Mono.Data.Sqlite;

namespace GARRANIXDepressLibrary
{
    /// <summary>
    /// 解压记录（用户目录下的 depression.EDBC）：每个资料一条 headItem，其中每个文件一条 fileItem
    /// </summary>
    public class DepressionConfigue
    {
        private const string InsertHeadItem = "insert into headItem (sourceId, sourceName, destName, extendName, school, teacher, isbn, edition, picPath, fileInformation, machinePath, size, sourceDirectory, destDirectory, Attribute1, netFileName, machineIds) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)";

        private string dataFile = EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC";

        /// <summary>
        /// 记下解压或扫描到的资料，替换同一 sourceId 原有的记录
        /// </summary>
        public void AppendScanFile(List<DepressionNode> depressionNodes)
        {
            List<KeyValuePair<string, string[]>> statements = new List<KeyValuePair<string, string[]>>();
            foreach (DepressionNode node in depressionNodes)
            {
                HeadItem h = node.CurrentHeader;
                statements.Add(Statement("delete from fileItem where sourceId=@p0", h.SourceId));
                statements.Add(Statement("delete from headItem where sourceId=@p0", h.SourceId));
                statements.Add(Statement(InsertHeadItem, h.SourceId, h.SourceName, h.DestName, h.ExtendName, h.School, h.Teacher, h.ISBN, h.Edition, h.PicPath, h.FileInformation, h.MachinePath, h.Size, h.SourceDirectory, h.DestDirectory, h.Attribute1, h.NetFileName, h.MachineIds));
                foreach (KeyValuePair<string, List<string>> item in node.FileItemPaths)
                {
                    foreach (string fileName in item.Value)
                    {
                        statements.Add(Statement("insert into fileItem (sourceId, dirAddPathValue, fileName) values (@p0, @p1, @p2)", h.SourceId, item.Key, fileName));
                    }
                }
            }
            this.Execute(statements);
        }

        /// <summary>
        /// 文件（按加密地址 FileURL）适用的型号和存放路径改为给出的全部型号和路径
        /// </summary>
        public void UpdateMachineIdsAllForNewMachine(List<UpdateMachineIds> updateMachineIdsList)
        {
            List<KeyValuePair<string, string[]>> statements = new List<KeyValuePair<string, string[]>>();
            foreach (UpdateMachineIds update in updateMachineIdsList)
            {
                statements.Add(Statement("update headItem set machineIds=@p0, machinePath=@p1 where Attribute1=@p2", update.MachineIds, update.MachinePath, update.FileURL));
            }
            this.Execute(statements);
        }

        /// <summary>
        /// 新增型号：给出的型号和存放路径（以分隔符开头）接在文件原有的之后
        /// </summary>
        public void UpdateMachineIdsForNewMachine(List<UpdateMachineIds> updateMachineIdsList)
        {
            List<KeyValuePair<string, string[]>> statements = new List<KeyValuePair<string, string[]>>();
            foreach (UpdateMachineIds update in updateMachineIdsList)
            {
                statements.Add(Statement("update headItem set machineIds=machineIds || @p0, machinePath=machinePath || @p1 where Attribute1=@p2", update.MachineIds, update.MachinePath, update.FileURL));
            }
            this.Execute(statements);
        }

        /// <summary>
        /// 资料（sourceId）的型号中没有的 machineIds 补上
        /// </summary>
        public void CheckUpdateHeadItemMachineIds(string sourceId, string machineIds)
        {
            string ids;
            using (SqliteConnection connection = new OleDBProviderHelper(this.dataFile).Open())
            using (SqliteCommand command = new SqliteCommand("select machineIds from headItem where sourceId=@p0", connection))
            {
                command.Parameters.AddWithValue("@p0", sourceId);
                ids = (command.ExecuteScalar() ?? "").ToString();
            }
            List<string> idList = new List<string>(ids.Split(Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.RemoveEmptyEntries));
            foreach (string id in machineIds.Split(Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.RemoveEmptyEntries))
            {
                if (!idList.Contains(id))
                {
                    idList.Add(id);
                }
            }
            this.Execute(new List<KeyValuePair<string, string[]>> { Statement("update headItem set machineIds=@p0 where sourceId=@p1", string.Join(Util.MachineIdsPathSourceIds(), idList), sourceId) });
        }

        private static KeyValuePair<string, string[]> Statement(string sql, params string[] values)
        {
            return new KeyValuePair<string, string[]>(sql, values);
        }

        /// <summary>
        /// 在一个事务中执行
        /// </summary>
        private void Execute(List<KeyValuePair<string, string[]>> statements)
        {
            using (SqliteConnection connection = new OleDBProviderHelper(this.dataFile).Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (KeyValuePair<string, string[]> statement in statements)
                {
                    using (SqliteCommand command = new SqliteCommand(statement.Key, connection, transaction))
                    {
                        for (int i = 0; i < statement.Value.Length; i++)
                        {
                            command.Parameters.AddWithValue("@p" + i, statement.Value[i]);
                        }
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }
    }
}
