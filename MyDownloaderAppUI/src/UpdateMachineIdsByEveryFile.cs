/*
 * Queues requests that extend a Downloader's MachineIds and MachinePath lists and handles them one
 * at a time on a background thread. UpdateMachineIdsMainThread adds a request to a static list
 * under the lock o, and starts a worker only when the list has just become one entry long. The
 * worker reads the head entry and works out extra machine ids and paths from the download's
 * SourceId, NodeMachine or encrypted URL, together with per-machine .EDBC databases named through
 * machineDictionary. It may then pass the result to the depress library and start a thread that
 * persists the download. Finally it removes the head entry and calls itself for the next one, so
 * one thread drains the whole queue. The list, lock, dictionary and cached type strings are static
 * and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MyDownloader.Core;

using MyDownloader.Extension.PersistedList;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// Holds one queued request: the download to update and the directory that holds the .EDBC
    /// files. FileDirectory returns "" in place of null.
    /// </summary>
    class UpdateMachineIdsArgsClass
    {
        string fileDirectory;
        Downloader d;

        public string FileDirectory
        {
            get { if (fileDirectory == null) { fileDirectory = ""; } return fileDirectory; }
            set { fileDirectory = value; }
        }

        public Downloader download
        {
            get { return d; }
            set { d = value; }
        }
    }

    class UpdateMachineIdsByEveryFile
    {
        /// <summary>
        /// Pending requests in arrival order. Entry 0 is the one being processed and stays in the
        /// list until it is finished, so the count stays above zero and no second worker is started
        /// in the meantime.
        /// </summary>
        static List<UpdateMachineIdsArgsClass> _updateMachineIdsArgsList = null;
        /// <summary>
        /// Guards every access to the request list, from both the calling threads and the worker.
        /// </summary>
        static Object o = new Object();

        static string _h2Type;
        static string _h1V2Type;
        /// <summary>
        /// Maps a machine name to a table name, which also names the file &lt;table&gt;.EDBC in the
        /// request directory. It is loaded on first use and set to null after each request, so the
        /// next request loads it again.
        /// </summary>
        static Dictionary<string, string> machineDictionary = null;
        string machineIds;
        string machinepath;

        /// <summary>
        /// Loaded on first use, and loaded again whenever the cached value is null or empty.
        /// </summary>
        static string h2Type
        {
            get
            {
                if (_h2Type == null || _h2Type.Equals(""))
                {
                    _h2Type = common.MachineTypeNode.LoadSavedList("h2Type");
                }
                return _h2Type;
            }
        }
        static string h1V2Type
        {
            get
            {
                if (_h1V2Type == null || _h1V2Type.Equals(""))
                {
                    _h1V2Type = common.MachineTypeNode.LoadSavedList("h1V2Type");
                }
                return _h1V2Type;
            }
        }
        static List<UpdateMachineIdsArgsClass> updateMachineIdsArgsList
        {
            get
            {
                if (_updateMachineIdsArgsList == null)
                {
                    _updateMachineIdsArgsList = new List<UpdateMachineIdsArgsClass>();
                }
                return _updateMachineIdsArgsList;
            }
            set { _updateMachineIdsArgsList = value; }
        }
        /// <summary>
        /// Per-instance totals that only the per-URL lookup branch appends to. Nothing resets them,
        /// so each further request on the same instance keeps adding to them.
        /// UpdateDepressNodeConfigThread passes MachineIds on.
        /// </summary>
        public string MachineIds
        {
            get { if (machineIds == null) { machineIds = ""; } return machineIds; }
            set { machineIds = value; }
        }
        public string MachinePath
        {
            get { if (machinepath == null) { machinepath = ""; } return machinepath; }
            set { machinepath = value; }
        }

        public void UpdateMachineIdsMainThread(Downloader d, string fileDirectory)
        {
            UpdateMachineIdsArgsClass umiac = new UpdateMachineIdsArgsClass();
            umiac.download = d;
            umiac.FileDirectory = fileDirectory;
            // The request is added and the count checked under one lock, so of two requests
            // added at once exactly one sees the list one long and starts the worker.
            lock (o)
            {
                updateMachineIdsArgsList.Add(umiac);
                if (updateMachineIdsArgsList.Count == 1)
                {
                    // The worker runs on this instance, so it is this instance's MachineIds and
                    // MachinePath totals that grow.
                    Thread umiacThread = new Thread(new ThreadStart(UpdateMachineIdsThread));
                    umiacThread.Start();
                }
            }
        }

        static string _HGZXTGKTG1011 = null;
        static string HGZXTGKTG1011
        {
            get
            {
                if (_HGZXTGKTG1011 == null)
                {
                    _HGZXTGKTG1011 = "";
                }
                return _HGZXTGKTG1011;
            }
            set
            {
                _HGZXTGKTG1011 = value;
            }
        }

        /// <summary>
        /// Must be called only while the list is not empty, because entry 0 is read without a check
        /// and an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateMachineIdsThread()
        {
            Downloader d = null;
            string fileDirectory = "";
            // Only the read happens under the lock. The entry is removed at the end, which keeps
            // new requests from starting a second worker.
            lock (o)
            {
                UpdateMachineIdsArgsClass umiac = updateMachineIdsArgsList[0];
                d = umiac.download;
                fileDirectory = umiac.FileDirectory;
            }

            if (machineDictionary == null || machineDictionary.Count == 0)
            {
                machineDictionary = common.MachineTypeEDBC.LoadSavedList();
            }
            bool IsDefaultModel = false;
            // Spaces are removed so the membership tests below compare against the compact id
            // list.
            string oldMachineIds = d.MachineIds.Replace(" ", "");
            // The filepath query in the last branch matches this encrypted form of the URL, not
            // the plain URL.
            string downloadPath = EncryptString(d.ResourceLocation.URL);
            // Separator placed between entries in the MachineIds and MachinePath lists.
            string sub = common.Util.MachineIdsPathSourceIds();
            string sql = "";
            
            try//update MachineIds MachinePath
            {
                // Source ids ending in ".0" are matched by file id, with the suffix removed:
                // "4567.0" queries fileid '4567'. Only machines named in the comma-separated
                // literal are tried.
                if (d.SourceId.EndsWith(".0"))
                {
                    foreach (string machine in machineDictionary.Keys)
                    {
                        // Both tests are substring checks: a machine counts as already present if
                        // its name appears anywhere in the old ids, and as allowed if its name
                        // appears anywhere in the literal.
                        if (!oldMachineIds.Contains(machine) && "视频学习机H1,视频学习机H2,视频学习机H3,BOOK2,BOOK3".Contains(machine))
                        {
                            string fileid = d.SourceId.Replace(".0", "");
                            // Single quotes in the id are doubled so the value cannot end the SQL
                            // string literal.
                            sql = "select machinepath from "
                                + machineDictionary[machine]
                                + " where fileid ='" + fileid.Replace("'", "''") + "' AND NODE2 IN ('精华中考课堂','精华高考课堂')";
                            string path = System.IO.Path.Combine(fileDirectory, machineDictionary[machine] + ".EDBC");
                            common.OleDBProviderHelper ph = new common.OleDBProviderHelper(path);
                            common.OleDbData od = null;
                            // A missing .EDBC file or a failed query skips only this machine. The
                            // finally block closes the connection whenever a reader came back.
                            try
                            {
                                od = ph.ExecuteQueryReturnReader(sql);
                                System.Data.Common.DbDataReader odr = od.OleDbDataReader;
                                // The break means only the first matching row is used, so each
                                // machine adds at most one id and one path.
                                while (odr.Read())
                                {
                                    string ma = odr["machinePath"].ToString();

                                    d.MachineIds = d.MachineIds + sub + machine;
                                    d.MachinePath = d.MachinePath + sub + ma;
                                    IsDefaultModel = true;
                                    d.FinishedBefore = false;
                                    break;                                    
                                }
                                odr = null;
                            }
                            catch (Exception ex)
                            {
                            }
                            finally
                            {
                                if (od != null)
                                {
                                    od.closeCon();
                                    od = null;
                                }
                            }
                            ph = null;
                        }
                    }
                }
                else if (d.NodeMachine.Equals("推荐课程") || d.NodeMachine.Equals("黄冈中学提高课堂(2009-2010年课程)") || d.NodeFunction.Equals("黄冈中学提高课堂(2009-2010年课程)"))
                {
                    // Recommended-course downloads get a fixed list. ssh is the part of
                    // MachinePath before the first backslash, so "A\\B" gives "A". With no
                    // backslash, Substring(0, -1) throws and ssh stays "".
                    d.NodeMachine = "推荐课程";
                    string ssh = "";
                    try
                    {
                        ssh = d.MachinePath.Substring(0, d.MachinePath.IndexOf("\\"));
                    }
                    catch (Exception ex)
                    {
                    }
                    // The list has five ids. The path string is built from six pieces, and
                    // common.Util.DoubleMachinePath() takes the place of sub before the fourth
                    // piece.
                    d.MachineIds = "视频学习机H3" + sub + "视频学习机H1" + sub + "视频学习机H2" + sub + "BOOK2" + sub + "BOOK3";
                    d.MachinePath = "名校课堂\\黄冈中学\\" + ssh
                        + sub + ssh + "\\黄冈中学\\video"
                        + sub + ssh + "\\黄冈中学\\video"
                        + common.Util.DoubleMachinePath() + ssh + "\\黄冈中学"
                        + sub + "视频课堂" + sub + "视频课堂";
                    IsDefaultModel = true;
                    d.FinishedBefore = false;
                }
                else if (d.NodeMachine.Equals("BOOKS"))
                {
                    // Book downloads replace both lists with eleven ids and eleven path entries.
                    // Only the fourth path depends on the file name. FinishedBefore is not changed
                    // in this branch.
                    d.MachineIds = "E9000" + sub + "BOOK2" + sub + "BOOK3" + sub + "视频学习机H3" + sub + "视频学习机H1" + sub + "视频学习机H2" + sub + "时尚版S1" + sub + "9688" + sub + "9588" + sub + "9388" + sub + "T2000";
                    d.MachinePath = "电子图书" + sub + "娱乐\\电子图书" + sub + "娱乐\\电子图书";
                    if (d.FileName.Equals("taltatra") || d.FileName.Equals("阅读能力提高的三个途径"))
                    {
                        d.MachinePath += sub + "多媒体\\电子图书";
                    }
                    else
                    {
                        d.MachinePath += sub + "多媒体\\电子图书\\英文经典";
                    }
                    d.MachinePath += sub + "多媒体\\电子图书" + sub + "多媒体\\电子图书"
                        + sub + "应用\\电子图书" + sub + "应用\\电子图书" + sub + "应用\\电子图书"
                        + sub + "应用\\电子图书" + sub + "工具箱\\电子图书";
                    IsDefaultModel = true;
                }
                else
                {
                    // Any other download: a machine is looked up by encrypted URL only if it is
                    // not already present as the whole id string, after a separator, or before
                    // one.
                    foreach (string machine in machineDictionary.Keys)
                    {
                        if (!oldMachineIds.Equals(machine) && !oldMachineIds.Contains(sub + machine) && !oldMachineIds.Contains(machine + sub))
                        {
                            sql = "select machinepath from "
                                + machineDictionary[machine]
                                + " where filepath ='" + downloadPath.Replace("'", "''") + "'";
                            string path = System.IO.Path.Combine(fileDirectory, machineDictionary[machine] + ".EDBC");
                            common.OleDBProviderHelper ph = new common.OleDBProviderHelper(path);
                            common.OleDbData od = null;

                            try
                            {
                                od = ph.ExecuteQueryReturnReader(sql);
                                System.Data.Common.DbDataReader odr = od.OleDbDataReader;
                                while (odr.Read())
                                {
                                    // The id is added before the path is read. If reading
                                    // machinepath throws, the inner catch keeps the id without a
                                    // matching path entry.
                                    d.MachineIds = d.MachineIds.Replace(" ", "") + sub + machine;
                                    try
                                    {
                                        string ma = odr["machinepath"].ToString();

                                        d.MachinePath = d.MachinePath + sub + ma;
                                        MachinePath += ma;
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                    // The instance totals get the bare name and path with no
                                    // separator between entries.
                                    MachineIds += machine;
                                    IsDefaultModel = true;
                                    d.FinishedBefore = false;
                                    break;                                    
                                }
                                odr = null;
                            }
                            catch (Exception ex)
                            {
                            }
                            finally
                            {
                                if (od != null)
                                {
                                    od.closeCon();
                                    od = null;
                                }
                            }
                            ph = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Set to null so the next request reads the machine map again.
            machineDictionary = null;

            //--update EDBC database
            {
                {
                    {
                        {
                            // The list below gets its single entry only when IsFinished is "1".
                            // Otherwise the library call is skipped.
                            if (d.FileDepress)
                            {
                                {
                                    d.FinishedBefore = false;

                                    common.UpdateMachineIds updateMachineIds = new common.UpdateMachineIds();
                                    updateMachineIds.MachineIds = d.MachineIds;
                                    updateMachineIds.MachinePath = d.MachinePath;
                                    updateMachineIds.SourceIds = d.SourceIds;
                                    updateMachineIds.FileURL = downloadPath;

                                    List<common.UpdateMachineIds> updateMachineIdsList = new List<common.UpdateMachineIds>();
                                    if (d.IsFinished.Equals("1"))
                                    {
                                        updateMachineIdsList.Add(updateMachineIds);
                                    }
                                    if (updateMachineIdsList.Count > 0)
                                    {                                        
                                        GARRANIXDepressLibrary.DepressionConfigue dps = new GARRANIXDepressLibrary.DepressionConfigue();
                                        dps.UpdateMachineIdsAllForNewMachine(updateMachineIdsList);
                                    }
                                    d.FileDepress = true;
                                }
                            }

                            // Persistence runs on its own thread whenever a branch changed the
                            // lists, so this worker does not wait for it.
                            if (IsDefaultModel)
                            {
                                Thread updateDownloadsEDBCThread = new Thread(new ParameterizedThreadStart(UpdateDownloadsEDBCThread));
                                updateDownloadsEDBCThread.Start(d);
                            }

                            // Removes the finished entry and, still holding the lock, handles the
                            // next request by recursion. Monitor lets the same thread take o
                            // again, so new callers wait in UpdateMachineIdsMainThread until the
                            // whole queue drains. Each queued request adds one stack level.
                            lock (o)
                            {
                                if (updateMachineIdsArgsList.Count > 0)
                                {
                                    updateMachineIdsArgsList.RemoveAt(0);
                                }

                                while (updateMachineIdsArgsList.Count > 0)
                                {
                                    try
                                    {
                                        UpdateMachineIdsThread();
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The next request failed before it removed its own
                                        // entry, so that entry is dropped here and the rest go on.
                                        updateMachineIdsArgsList.RemoveAt(0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thread entry that takes the Downloader as an object and passes it to
        /// PersistedListExtension.AddUpdateDownloadItemForEDBC. Any other argument type makes the
        /// cast throw.
        /// </summary>
        public void UpdateDownloadsEDBCThread(object o)
        {
            Downloader d = (Downloader)o;
            PersistedListExtension pe = new PersistedListExtension(0);
            pe.AddUpdateDownloadItemForEDBC(d);
        }

        private string EncryptString(string willEncryptString)
        {
            common.URLDESOperClass urlOpra = new common.URLDESOperClass();
            return urlOpra.EncryptString(willEncryptString);
        }

        /// <summary>
        /// Thread entry that passes the argument's text and this instance's accumulated MachineIds
        /// to the depress library. A null argument throws at ToString.
        /// </summary>
        public void UpdateDepressNodeConfigThread(object o)
        {
            string HeadItem = o.ToString();
            GARRANIXDepressLibrary.DepressionConfigue depressConfigue = new GARRANIXDepressLibrary.DepressionConfigue();
            depressConfigue.CheckUpdateHeadItemMachineIds(HeadItem, MachineIds);
        }
    }
}
