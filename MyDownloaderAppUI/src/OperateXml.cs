/*
 * Moves lists of SmartDownModel records between four places: a downloaded table read through
 * OleDb, a web service, an INI file holding the last sync time, and an XML list file.
 * LoadAfterDownXue999 reads table rows by column position and then renames or removes the
 * downloaded file. UpLoadBaiduFile sends each record to the service. DownLoadBaiduFile asks the
 * service for changes since the stored time, refills the static UpdateSmartDownModeList and raises
 * downXue999SuccessEvent. ExportNetFile and ImportNetFile write and read the XML list using the
 * same fixed child order, and most exceptions are caught and dropped, so callers get partial or
 * empty results instead of errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using MyDownloader.Core;
using common;
using System.Data.OleDb;
using GARSAVO.LM.Utilities.Helpers;
using GARSAVO.LM.Utilities;
using System.Data;

namespace MyDownloader.App.UI
{
	//XML操作类，对XML文件进行读、写、新增、修改、删除等操作
	 public class OperateXml
	{
		//读取and下载xue999得到的Machinereader.ini后，触发此事件
		public EventHandler downXue999SuccessEvent;

		//存储某种Xml文件路径
        private string filePath;

		//更新ini文件操作
		[DllImport("kernel32")]   
		private static extern long WritePrivateProfileString(string section,string key,string val,string filePath);

		//没有 kernel32（非 Windows）时，用 ReadSynIni 写同一个 INI
		private static void WriteUpdateTimeIni(string section,string key,string val,string filePath)
		{
			// The Win32 call is tried first. A missing kernel32 or entry point raises
			// DllNotFoundException or EntryPointNotFoundException, and both derive from
			// TypeLoadException, so either one falls through to the managed INI writer.
			try
			{
				WritePrivateProfileString(section,key,val,filePath);
			}
			catch(TypeLoadException)
			{
				ReadSynIni iniConfig = new ReadSynIni();
				iniConfig.FFileName = filePath;
				iniConfig.WriteIniKeys(section,key,val);
			}
		}

		//xue999更新信息存储的数据集
		static public List<common.SmartDownModel> UpdateSmartDownModeList = new List<common.SmartDownModel>();
		//xue999 webservice
		com.garsavo.DataDownUploadForX xue999Service = new com.garsavo.DataDownUploadForX();

        //空构造方法
        public OperateXml(string filepath)
        {
            // Only ExportNetFile reads filePath. With the parameterless constructor it stays null,
            // so the export's writer fails and the method returns without writing anything.
            this.filePath = filepath; 
        }
        public OperateXml()
        {
        }

		/// <summary>
		/// 下载完成后读取machinereader.ini文件
		/// </summary>
		/// <param name="xinghao">型号</param>
		/// <param name="file">文件路径</param>
		/// <returns></returns>
		public List<SmartDownModel> LoadAfterDownXue999 (string xinghao,string file)
		{
			//指定返回的数据集
			List<SmartDownModel> updatelist = new List<SmartDownModel>();    
			//防止文件不存在时报异常
			if(File.Exists(file))
			{			
				// Declared outside the try so the finally block can close the connection even when
				// opening the reader or reading a row throws.
				OleDbData oleDb = null;
				try
				{
					// Columns are read by position, not name: 0–4 fill Node2–Node6 and 5 fills
					// Course.Id, while Node1 is always the xinghao argument rather than a column.
					oleDb = new ExcelOper().getXue999MachineReader(xinghao, file);
					System.Data.Common.DbDataReader dataReader = oleDb.OleDbDataReader;
					while(dataReader.Read()){
						SmartDownModel model = new SmartDownModel();
						model.Course = new Course();
						model.Node1 = xinghao;
						model.Node2 = dataReader[0].ToString();
						model.Node3 = dataReader[1].ToString();
						model.Node4 = dataReader[2].ToString();
						model.Node5 = dataReader[3].ToString();
						model.Node6 = dataReader[4].ToString();
						string id = dataReader[5].ToString();
						model.Course.Id = id;
						// A row with too few columns throws here, for example one with only six
						// columns fails at index 6. The remaining Course fields stay unset, but
						// the model is still added below.
						try
						{
							string url = dataReader[6].ToString();
							model.Course.Url = url;
							model.Course.FileName = dataReader[7].ToString();
							model.Course.FileSize = dataReader[8].ToString();
							model.Course.AddTime = dataReader[9].ToString();
							model.Course.Grade = dataReader[10].ToString();
							model.Course.PublishNo=dataReader[11].ToString();
							model.Course.Subject = dataReader[12].ToString();
							model.Course.ISBN = dataReader[13].ToString();
							model.Course.Edition.ContentText = dataReader[14].ToString();
							model.MachinePath = dataReader[15].ToString();
							model.Course.MachineIds= dataReader[16].ToString();
						}
						catch (Exception ex)
						{

						}
						// Models are added one at a time, so a failure in the outer loop keeps
						// every row read so far in the returned list.
						updatelist.Add(model);
					}
				}
				catch (Exception ex)
				{

				}
				finally
				{
					if (oleDb != null)
					{
						oleDb.closeCon();
					}
				}
			}
			// This runs whether or not the file existed or could be read. Example: "x.TMPDOWNING"
			// becomes "x.EDBC". A path without that suffix maps to itself, so no move happens and
			// the next check deletes the file.
			try
			{
				//.TMPDOWNING格式文件修改为.EDBC
				string fileNewPath = file.Replace(".TMPDOWNING",".EDBC");
				if(!File.Exists(fileNewPath))
				{
					FileInfo fileInfo = new FileInfo(file);
					fileInfo.MoveTo(fileNewPath);
				}
				// After a successful move the old path no longer exists and nothing is deleted. If
				// the .EDBC target already existed, the move was skipped, and the downloaded file
				// is deleted so the existing target is kept.
				if(File.Exists(file))
				{
					File.Delete(file);
				}
			}
			catch(Exception){}
			return updatelist;
		}
		/// <summary>
		/// 上传数据给webservice
		/// </summary>
		/// <param name="o"></param>
		public void UpLoadBaiduFile(object o)
		{
			// The cast sits outside any try, so an argument that is not a List<SmartDownModel>
			// throws to the caller.
			List<common.SmartDownModel> updatelist = (List<common.SmartDownModel>)o;
			for (int i = 0; i < updatelist.Count; i++)
			{
				SmartDownModel model = updatelist[i];
				// The order of this array is the order UploadData expects.
				string[] values= new string[]{model.Course.Id, model.Course.Url, model.Course.FileName, model.Course.FileSize,
												model.Course.AddTime, model.Node1, model.Node2, model.Node3, model.Node4, model.Node5, model.Node6,
												model.Course.Grade,model.Course.Subject, model.Course.PublishNo,model.Course.ISBN,
												model.Course.Edition.ContentText,model.MachinePath,model.Course.MachineIds};
				// Each record is sent in its own call with the 18 values above. A failed upload is
				// dropped without retry, and the loop goes on to the next record.
				try
				{
					xue999Service.UploadData(values); 
				}
				catch(Exception ex)
				{

				}
			}
		}
		/// <summary>
		/// 从服务器下载数据
		/// </summary>
		/// <param name="o"></param>
		public void DownLoadBaiduFile(object o)
		{
			string datetime = (string)o;
			bool downXue999Success = false;
			string lastUpdateDate ="";
			// The sync-time INI lives under the application's startup folder, in section
			// xue999Update with key updatetime.
			string updateTimeFile = Application.StartupPath + "/Config/EDBLKData/xue999.INI";
			// On the first run the INI is created with an empty updatetime, and lastUpdateDate
			// keeps its empty value for the query below.
			if (!File.Exists(updateTimeFile))	
			{
				WriteUpdateTimeIni("xue999Update","updatetime","",updateTimeFile);
			}else{
				ReadSynIni iniConfig = new ReadSynIni();      
				iniConfig.FFileName = updateTimeFile;
				lastUpdateDate = iniConfig.ReadIniKeys("xue999Update","updatetime");
			}
			try
			{
				string downTime = xue999Service.GetDate();
				//此处使用服务器时间，否则会出现相互矛盾的现象
				
				DataSet ds= DataSetSurrogateHelper.GetDataSetFromGZipBytes(xue999Service.QueryResourcesXue999(lastUpdateDate));
				// A null data set leaves the stored time unchanged and the success flag false, so
				// the next call sends the same lastUpdateDate again.
				if(ds!=null)
				{
					// The time fetched before the query is stored only once the answer has been
					// read, so a failed query or decompression asks for the same changes again.
					if(downTime!=null&&!downTime.Equals(""))
					{
						WriteUpdateTimeIni("xue999Update","updatetime",downTime,updateTimeFile);
					}
					// Only the first table is used. With zero rows the stored time still advances,
					// but the shared list is not cleared and the event is not raised, so the
					// previous contents stay in place.
					if(ds.Tables[0].Rows.Count>0)
					{
						//外部可以判断是否下载成功
						downXue999Success = true;
                        // The static list is shared by all instances, and it is replaced only when
                        // the server returned at least one row.
                        UpdateSmartDownModeList.Clear();
						int count = ds.Tables[0].Rows.Count;
						for(int i=0;i<count;i++)
						{
							// Each row has its own try, so a row missing any column other than
							// UpdateTime is skipped entirely while the others are still added.
							try
							{
								DataRow row=ds.Tables[0].Rows[i];
								SmartDownModel model = new SmartDownModel();
								model.Course = new Course();
								model.Node1 = row["Node1"].ToString();
								model.Node2 = row["Node2"].ToString();
								model.Node3 = row["Node3"].ToString();
								model.Node4 = row["Node4"].ToString();
								model.Node5 = row["Node5"].ToString();
								model.Node6 = row["Node6"].ToString();
								model.Course.Id = row["Id"].ToString();
								model.Course.Url = row["Url"].ToString();
								model.Course.FileName = row["FileName"].ToString();
								model.Course.FileSize = row["FileSize"].ToString();
								// Reading a column the table lacks throws. In that case the
								// fallback stores the current UTC time, and it goes into
								// DataAddTime, not the AddTime that uploads send.
								try{
									model.Course.DataAddTime = row["UpdateTime"].ToString();
								}catch(Exception ex){
									model.Course.DataAddTime = DateTime.Now.ToUniversalTime().ToString();
								}
								model.Course.Grade = row["Grade"].ToString();
								model.Course.PublishNo = row["Publisher"].ToString();
								model.Course.Subject = row["Subject"].ToString();
								model.Course.ISBN = row["ISBN"].ToString();
								model.Course.Edition.ContentText =row["Edition"].ToString();
								model.MachinePath =row["machinePath"].ToString();
								model.Course.MachineIds = row["machineIds"].ToString();
								UpdateSmartDownModeList.Add(model);
							}catch(Exception ex){
							}
						}

					}
				}
			}
			catch(Exception ex){

			} 
			finally{
				// The flag is set before the row loop, so the event fires once rows were found,
				// even if some rows failed or a later step threw.
				if(downXue999Success)
				{
					//如果状态为success则可以调用实例化方法
                    if (downXue999SuccessEvent != null)
                    {
                        // The event is raised with a null sender and null arguments, on whatever
                        // thread called this method.
                        downXue999SuccessEvent.Invoke(null, null);
                    }
				}
			}
		}

		

        /// <summary>
        /// 导出功能
        /// </summary>
        /// <param name="smartDownList"></param>
        public void ExportNetFile(List<SmartDownModel> smartDownList)
        {
            //生成一个空的xml文件
            try
            {
                // This first overwrites filePath with a document that holds only an empty
                // NetFileList root, and the XmlDocument below then reloads it to append children.
                XmlTextWriter textWritter = new XmlTextWriter(filePath, Encoding.UTF8);
                textWritter.Formatting = Formatting.Indented;
                textWritter.WriteStartDocument();
                textWritter.WriteStartElement("NetFileList");
                textWritter.WriteEndElement();
                textWritter.Close();
            }
            catch (Exception ex)
            {
                return;
            }

            XmlNode rootesp = null;
            XmlDocument xml = new XmlDocument();
            // With no resolver, no external DTDs or entities are fetched while loading.
            xml.XmlResolver = null;
            try
            {
                xml.Load(filePath);

            }
            catch (Exception ex)
            {
                return;
            }
            try
            {
                // Each netList element gets 15 children in a fixed order: Node1–Node6, Id, Url,
                // FileName, FileSize, UpdateTime, Grade, Publisher, Subject, ISBN. ImportNetFile
                // maps children by position, so changing this order changes what import reads.
                // Edition, MachinePath and MachineIds are not written.
                rootesp = xml.SelectSingleNode("NetFileList");
                for (int i = 0; i < smartDownList.Count; i++)
                {
                    XmlElement child = (XmlElement)xml.CreateElement("netList");
                    SmartDownModel ada = smartDownList[i];
                    XmlElement son1 = xml.CreateElement("Node1");
                    child.AppendChild(son1);//将创建的节点添加
                    son1.InnerText = ada.Node1;
                    XmlElement son2 = xml.CreateElement("Node2");
                    son2.InnerText = ada.Node2;
                    child.AppendChild(son2);//将创建的节点添加
                    XmlElement son3 = xml.CreateElement("Node3");
                    son3.InnerText = ada.Node3;
                    child.AppendChild(son3);//将创建的节点添加
                    XmlElement son4 = xml.CreateElement("Node4");
                    son4.InnerText = ada.Node4;
                    child.AppendChild(son4);//将创建的节点添加
                    XmlElement son5 = xml.CreateElement("Node5");
                    son5.InnerText = ada.Node5;
                    child.AppendChild(son5);//将创建的节点添加
                    XmlElement son6 = xml.CreateElement("Node6");
                    son6.InnerText = ada.Node6;
                    child.AppendChild(son6);//将创建的节点添加
                    XmlElement son7 = xml.CreateElement("Id");
                    // Id is taken from ada.FileId, but on import position 6 goes into Course.Id.
                    son7.InnerText = ada.FileId;
                    child.AppendChild(son7);//将创建的节点添加
                    XmlElement son8 = xml.CreateElement("Url");
                    son8.InnerText = ada.Course.Url;
                    child.AppendChild(son8);//将创建的节点添加
                    XmlElement son9 = xml.CreateElement("FileName");
                    son9.InnerText = ada.Course.FileName;
                    child.AppendChild(son9);//将创建的节点添加
                    XmlElement son10 = xml.CreateElement("FileSize");
                    son10.InnerText = ada.Course.FileSize;
                    child.AppendChild(son10);//将创建的节点添加
                    XmlElement son11 = xml.CreateElement("UpdateTime");
                    // UpdateTime is written from AddTimeDataTime, and on import position 10 goes
                    // into Course.AddTime as a string.
                    son11.InnerText = ada.Course.AddTimeDataTime.ToString();
                    child.AppendChild(son11);//将创建的节点添加
                    XmlElement son12 = xml.CreateElement("Grade");
                    son12.InnerText = ada.Course.Grade;
                    child.AppendChild(son12);//将创建的节点添加
                    XmlElement son13 = xml.CreateElement("Publisher");
                    son13.InnerText = ada.Course.PublishNo;
                    child.AppendChild(son13);//将创建的节点添加
                    XmlElement son14 = xml.CreateElement("Subject");
                    son14.InnerText = ada.Course.Subject;
                    child.AppendChild(son14);//将创建的节点添加
                    XmlElement son15 = xml.CreateElement("ISBN");
                    son15.InnerText = ada.Course.ISBN;
                    child.AppendChild(son15);//将创建的节点添加
                    rootesp.AppendChild(child);//将创建的子节点真正添加到根节点
                }
                // The document is saved only after every record is appended. If one throws
                // partway, the file keeps only the empty root from the first step.
                xml.Save(filePath);//将创建的节点存储，实际就是源xml文件
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 导入功能
        /// </summary>
        /// <param name="listPath">导入文件的名称</param>
        public List<SmartDownModel> ImportNetFile(string listPath)
        {
			List<common.SmartDownModel> list = new List<SmartDownModel>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(listPath);
                }
                catch (Exception ex)
                {
					// An unreadable or missing file gives an empty list.
					return list;
                }
                // If there is no NetFileList root, SelectSingleNode returns null. Reading
                // ChildNodes then throws, and the outer catch returns the empty list.
                XmlNodeList rootList = xmlDoc.SelectSingleNode("NetFileList").ChildNodes;
                try
                {

                    // The foreach casts every child to XmlElement, so a comment or other
                    // non-element child throws. That ends the loop, and the records read before it
                    // are returned.
                    foreach (XmlElement xe in rootList)
                    {
                        XmlElement xml = (XmlElement)xe;
                        // Root children with any other element name are ignored.
                        if (xml.Name.Equals("netList"))
                        {
                            SmartDownModel model=new SmartDownModel();
                            model.Course = new Course();
                            // Fields are assigned by child position, not element name. Children
                            // past the 15th are ignored, and missing trailing children leave their
                            // fields unset.
                            for (int i = 0; i < xml.ChildNodes.Count; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        model.Node1 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 1:
                                        model.Node2 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 2:
                                        model.Node3 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 3:
                                        model.Node4 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 4:
                                        model.Node5 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 5:
                                        model.Node6 = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 6:
                                        model.Course.Id = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 7:
                                        model.Course.Url = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 8:
                                        model.Course.FileName = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 9:
                                        model.Course.FileSize = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 10:
                                        model.Course.AddTime = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 11:
                                        model.Course.Grade = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 12:
                                        model.Course.PublishNo = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 13:
                                        model.Course.Subject = xml.ChildNodes[i].InnerText;
                                        break;
                                    case 14:
                                        model.Course.ISBN = xml.ChildNodes[i].InnerText;
                                        break;

                                }
                            }
                            // A netList element with no children still adds a model, with only an
                            // empty Course.
                            list.Add(model);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
            }
			// Callers cannot tell an empty file from a failed read, because both return an empty
			// list.
			return list;
        }

      

       
    }
}
