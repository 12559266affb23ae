/*
 * Writes a list of SmartDownModel records into the TB_Resources table of a local database file,
 * either on a new thread or on the caller's thread. SaveData first loads every existing Id, then
 * builds an UPDATE for each record whose Course.Id is already stored and an INSERT otherwise, as
 * SQL text with single quotes doubled. It sends the commands in batches, tries to compact the
 * file, and then raises writeOverEvent. The event is raised on whichever thread ran SaveData, so
 * WinForms handlers must marshal to the UI thread.
 */
using System;
using System.Collections.Generic;
using common;
using System.Threading;
using System.Web;
using System.Data;
using System.Windows.Forms;

namespace MyDownloader.Extension.PersistedList
{
    public class PersistedSaveData
    {

        /// <summary>
        /// Raised once at the end of SaveData, with null sender and null args, even when compaction
        /// failed.
        /// </summary>
        public EventHandler writeOverEvent;
        public void SaveDataThread(List<SmartDownModel> smartDownList)
        {
            // A new Thread is a foreground thread by default, so the process stays alive until the
            // save ends; no reference is kept, so callers cannot join it.
            Thread workThread = new Thread(new ParameterizedThreadStart(SaveData));

            workThread.Start(smartDownList);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, e.g. it's becomes
        /// it''s; null stays null and concatenates as an empty literal.
        /// </summary>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void SaveData(object obj)
        {
            string mdbPath = EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC";

            // obj must be a List<SmartDownModel>; any other type becomes null here.
            List<SmartDownModel> smartDownList = obj as List<SmartDownModel>;

            
            List<string> smartCmdList = new List<string>();

            string cmd = "";

            OleDBProviderHelper dbHelper = new OleDBProviderHelper(mdbPath);

            // Used as a set of stored Ids; the values are always null.
            Dictionary<string, object> idDict = new Dictionary<string, object>();

            DataSet dsexistId = dbHelper.ExecuteQueryReturnDataSet("Select Id from TB_Resources");

            // If the query returns null or no rows, the set stays empty and every record becomes
            // an INSERT.
            if (dsexistId != null && dsexistId.Tables.Count > 0 && dsexistId.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsexistId.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = dsexistId.Tables[0].Rows[i];

                    string id = dr["Id"].ToString();

                    // Guards against duplicate Ids, since Dictionary.Add throws on an existing
                    // key.
                    if (!idDict.ContainsKey(id))
                    {
                        idDict.Add(id, null);
                    }
                }
            }


            for (int i = 0; i < smartDownList.Count; i++)
            {


                // Ids inserted during this run are not added to the set, so two records sharing a
                // new Id both produce INSERTs.
                if (idDict.ContainsKey(smartDownList[i].Course.Id))
                {
                    // Rewrites every column, including Id with its own value, in the same order
                    // the INSERT below uses.
                    cmd = "UPDATE TB_Resources SET Node1='" + Quote(smartDownList[i].Node1) + "',Node2='" + Quote(smartDownList[i].Node2) +
                          "',Node3='" + Quote(smartDownList[i].Node3) + "',Node4='" + Quote(smartDownList[i].Node4) +
                          "',Node5='" + Quote(smartDownList[i].Node5) + "',Node6='" + Quote(smartDownList[i].Node6) +
                          "',Id='" + Quote(smartDownList[i].Course.Id) + "',Url='" + Quote(smartDownList[i].Course.Url) + "',FileName='" + Quote(smartDownList[i].Course.FileName) +
                          "',FileSize='" + Quote(smartDownList[i].Course.FileSize) + "',UpdateTime='" + Quote(smartDownList[i].Course.DataAddTime) + "',Grade='" + Quote(smartDownList[i].Course.Grade) +
                          "',Publisher='" + Quote(smartDownList[i].Course.PublishNo) + "',Subject='" + Quote(smartDownList[i].Course.Subject) + "',ISBN='" + Quote(smartDownList[i].Course.ISBN) + "',Edition='" + Quote(smartDownList[i].Course.Edition.ContentText) + "',machinePath='" + Quote(smartDownList[i].MachinePath) + "',machineIds='" + Quote(smartDownList[i].Course.MachineIds) +
                          "'   WHERE Id ='" + Quote(smartDownList[i].Course.Id) + "'";
                }
                else
                {
                    // Positional insert of 18 values: Node1 to Node6, then the 12 course and
                    // machine fields, so it depends on the table's column order.
                    cmd = "insert into TB_Resources values('" + Quote(smartDownList[i].Node1) + "','" + Quote(smartDownList[i].Node2) +
                          "','" + Quote(smartDownList[i].Node3) + "','" + Quote(smartDownList[i].Node4) +
                          "','" + Quote(smartDownList[i].Node5) + "','" + Quote(smartDownList[i].Node6) +
                          "','" + Quote(smartDownList[i].Course.Id) + "','" + Quote(smartDownList[i].Course.Url) + "','" + Quote(smartDownList[i].Course.FileName) +
                          "','" + Quote(smartDownList[i].Course.FileSize) + "','" + Quote(smartDownList[i].Course.DataAddTime) + "','" + Quote(smartDownList[i].Course.Grade) +
                          "','" + Quote(smartDownList[i].Course.PublishNo) + "','" + Quote(smartDownList[i].Course.Subject) + "','" + Quote(smartDownList[i].Course.ISBN) + "','" + Quote(smartDownList[i].Course.Edition.ContentText) + "','" + Quote(smartDownList[i].MachinePath) + "','" + Quote(smartDownList[i].Course.MachineIds) + "')";
                }
                smartCmdList.Add(cmd);


                // Flushes at i = 500, 1000 and so on, so the first batch holds 501 commands and
                // later ones 500; with 1200 records, batches are 501, 500, then 199 sent below.
                if ((i > 0) && (i % 500 == 0))
                {
                    dbHelper.ExecuteNonListQuery(smartCmdList);
                    smartCmdList.Clear();
                }
            }

            // Sends the leftover commands; an empty input sends nothing, but compaction and the
            // event still run.
            if (smartCmdList.Count > 0 ) 
            {
                dbHelper.ExecuteNonListQuery(smartCmdList);
            
            }
            





            
            // Compaction errors are swallowed so the completion event is still raised.
            try
            {
                CompressAccessDB compressDBTool = new CompressAccessDB();
                compressDBTool.Compact(mdbPath);
            }
            catch (Exception)
            {
            }

            //完成后触发
            if (writeOverEvent != null)
            {
                writeOverEvent(null, null);
            }
        }
    }

}
