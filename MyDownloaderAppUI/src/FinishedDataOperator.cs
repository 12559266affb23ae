/*
 * Keeps a list of URLs in updatedownloads.xml under the environment directory, as DownloadItem
 * elements with a url attribute beneath a DownloadItems root. Each public method takes the shared
 * static lock, loads the whole file and edits the document in memory. All but LoadSavedList then
 * write it back. GetDatabaseFile creates an empty file when none exists. A file that fails to load
 * is deleted and recreated empty, which discards its entries. Other exceptions are caught inside
 * each method and never reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using common;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 已经下载成功的数据
    /// </summary>
	public class FinishedDataOperator
	{
		/// <summary>
		/// Static, so calls are serialized across every instance in the process; it does not
		/// coordinate with other processes.
		/// </summary>
		private static readonly object databaseLock = new object();

	
		//保存资源的xml文件路径
		private string GetDatabaseFile()
		{
            string file = EnvironmentDirectory.GetEnvironmentDirectory() + "updatedownloads.xml";
			try
			{
				if (!File.Exists(file))
				{
                    XmlTextWriter wr = new XmlTextWriter(file, Encoding.UTF8);	
					wr.Formatting = Formatting.Indented;
					wr.WriteStartDocument();
					wr.WriteStartElement("DownloadItems");
					wr.WriteEndElement();
					wr.Close();
				}
			}
			catch (Exception)
			{ 
			}
			return file;
		}
		public List<string> LoadSavedList()
		{
			lock (databaseLock)
			{
				List<string> downloads = new List<string>();
				XmlDocument myDoc = new XmlDocument();
				// Stops the loader from resolving external resources such as DTDs.
				myDoc.XmlResolver = null;
				try
				{
					try
					{
						myDoc.Load(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						// An unparsable file is deleted, and the next GetDatabaseFile call
						// recreates it empty, so its earlier entries are lost.
						File.Delete(GetDatabaseFile());
						myDoc.Load(GetDatabaseFile());
					}
					XmlNode nodeRoot = myDoc.SelectSingleNode("DownloadItems");
					XmlNodeList nodeDownloadList = nodeRoot.SelectNodes("DownloadItem");
					Hashtable myHashTable = new Hashtable();
					for (int k = 0; k < nodeDownloadList.Count; k++)
					{
						XmlNode xmlNode = nodeDownloadList[k];
						// Repeats are skipped: entries A, B, A yield [A, B]. An element without a
						// url attribute throws here, and the outer catch returns what was gathered
						// so far.
						if (!downloads.Contains(xmlNode.Attributes["url"].Value))
							downloads.Add(xmlNode.Attributes["url"].Value);
					}
				}
				catch (Exception ex)
				{
				}
				return downloads;
			}
		}
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="localFileList"></param>
		public void RemoveDownloadItemList(List<string> localFileList)
		{
			lock (databaseLock)
			{
				DateTime currTime = DateTime.Now;
				XmlDocument myDoc = new XmlDocument();
				myDoc.XmlResolver = null;
				try
				{
					try
					{
						myDoc.Load(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Load(GetDatabaseFile());
					}
					XmlNode nodeRoot = myDoc.SelectSingleNode("DownloadItems");
					XmlNodeList nodeDownloadList = nodeRoot.ChildNodes;
					// The break means each requested URL removes only its first match: removing
					// [A] from A, B, A leaves B, A. Matching is exact and case-sensitive.
					for (int i = 0; i < localFileList.Count; i++)
					{
						for (int j = 0; j < nodeRoot.ChildNodes.Count; j++)
						{

							// The cast assumes every child of the root is an element; any other
							// node type throws, and the outer catch then skips the save, leaving
							// the file unchanged.
							XmlElement currXmlNode = (XmlElement)nodeRoot.ChildNodes[j];
							if (currXmlNode.GetAttribute("url").ToString().Equals(localFileList[i]))
							{
								nodeRoot.RemoveChild(nodeRoot.ChildNodes[j]);
								break;
							}
						}
					}
					try
					{
						myDoc.Save(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						// A failed save deletes the file and tries once more; a second failure is
						// caught by the outer handler.
						File.Delete(GetDatabaseFile());
						myDoc.Save(GetDatabaseFile());
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="localFile"></param>
		public void RemoveDownloadItem(string localFile)
		{
			lock (databaseLock)
			{
				DateTime currTime = DateTime.Now;
				XmlDocument myDoc = new XmlDocument();
				myDoc.XmlResolver = null;
				try
				{
					try
					{
						myDoc.Load(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Load(GetDatabaseFile());
					}
					XmlNode nodeRoot = myDoc.SelectSingleNode("DownloadItems");
					XmlNodeList nodeDownloadList = nodeRoot.ChildNodes;
					// Same matching as the list overload: only the first element whose url equals
					// localFile exactly is removed.
					for (int j = 0; j < nodeRoot.ChildNodes.Count; j++)
					{

						XmlElement currXmlNode = (XmlElement)nodeRoot.ChildNodes[j];
						if (currXmlNode.GetAttribute("url").ToString().Equals(localFile))
						{
							nodeRoot.RemoveChild(nodeRoot.ChildNodes[j]);
							break;
						}
					}
					try
					{
						myDoc.Save(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Save(GetDatabaseFile());
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
		/// <summary>
		/// 保存记录
		/// </summary>
		/// <param name="downloadsToSave"></param>
		public void SaveObjects(List<string> downloadsToSave)
		{
			lock (databaseLock)
			{
				XmlDocument myDoc = new XmlDocument();
				myDoc.XmlResolver = null;
				try
				{
					try
					{
						myDoc.Load(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Load(GetDatabaseFile());
					}
					XmlNode nodeRoot = myDoc.SelectSingleNode("DownloadItems");
					XmlNodeList nodeDownloadList = nodeRoot.SelectNodes("DownloadItem");
					// Appends without checking stored entries, so saving a URL twice stores it
					// twice; LoadSavedList drops the repeats when reading.
					for (int i = 0; i < downloadsToSave.Count; i++)
					{
						string url = downloadsToSave[i];
						AddDownloadItemToXmlNode(url, ref myDoc, ref nodeRoot);
					}
					try
					{
						myDoc.Save(GetDatabaseFile());
					}

					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Save(GetDatabaseFile());
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// 保存记录
		/// </summary>
		/// <param name="downloadsToSave"></param>
		public void SaveObjects(string downloadsToSave)
		{
			lock (databaseLock)
			{
				XmlDocument myDoc = new XmlDocument();
				myDoc.XmlResolver = null;
				try
				{
					try
					{
						myDoc.Load(GetDatabaseFile());
					}
					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Load(GetDatabaseFile());
					}
					XmlNode nodeRoot = myDoc.SelectSingleNode("DownloadItems");
					XmlNodeList nodeDownloadList = nodeRoot.SelectNodes("DownloadItem");
					AddDownloadItemToXmlNode(downloadsToSave, ref myDoc, ref nodeRoot);
					try
					{
						myDoc.Save(GetDatabaseFile());
					}

					catch (Exception ex)
					{
						File.Delete(GetDatabaseFile());
						myDoc.Save(GetDatabaseFile());
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
        /// <summary>
        /// The element is created by myDoc so it can be appended under xmlNode in the same
        /// document; neither ref argument is reassigned.
        /// </summary>
        private void AddDownloadItemToXmlNode(string url, ref XmlDocument myDoc, ref XmlNode xmlNode)
        {
            XmlElement eDownload = myDoc.CreateElement("DownloadItem");
            eDownload.SetAttribute("url", url);
            xmlNode.AppendChild(eDownload);
        }
	}
}
