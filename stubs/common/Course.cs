// Stand-in for the maker's common library (Course), written from this program's calls.
using System;

namespace common
{
    /// <summary>
    /// 课件：一个可下载的资料文件
    /// </summary>
    public class Course
    {
        private string id = "";
        private string url = "";
        private string fileName = "";
        private string fileSize = "";
        private string addTime = "";
        private string dataAddTime = "";
        private string grade = "";
        private string publishNo = "";
        private string subject = "";
        private string isbn = "";
        private CourseContent edition;
        private CourseContent content;
        private string machineIds = "";
        private string sourceIds = "";
        private string extName = "";
        private string school = "";
        private string teacherName = "";
        private string teacherDescription = "";
        private string pic = "";
        private string pcPath = "";
        private string overWrite = "";
        private string isDel = "";
        private string innerFileName = "";
        private string md5Value = "";
        private string isplay = "";
        private string sn = "";
        private string news = "";
        private string inputOutputFlag = "";

        public Course()
        {
            this.edition = new CourseContent();
            this.content = new CourseContent();
        }

        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public string FileSize
        {
            get { return this.fileSize; }
            set { this.fileSize = value; }
        }

        /// <summary>
        /// 资料在目录中的添加（更新）日期
        /// </summary>
        public string AddTime
        {
            get { return this.addTime; }
            set { this.addTime = value; }
        }

        public DateTime AddTimeDataTime
        {
            get { return ParseTime(this.addTime); }
        }

        /// <summary>
        /// 加入下载列表的时间
        /// </summary>
        public string DataAddTime
        {
            get { return this.dataAddTime; }
            set { this.dataAddTime = value; }
        }

        public string Grade
        {
            get { return this.grade; }
            set { this.grade = value; }
        }

        public string PublishNo
        {
            get { return this.publishNo; }
            set { this.publishNo = value; }
        }

        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }

        public string ISBN
        {
            get { return this.isbn; }
            set { this.isbn = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public CourseContent Edition
        {
            get { return this.edition; }
            set { this.edition = value; }
        }

        /// <summary>
        /// 资料内容简介
        /// </summary>
        public CourseContent Content
        {
            get { return this.content; }
            set { this.content = value; }
        }

        public string MachineIds
        {
            get { return this.machineIds; }
            set { this.machineIds = value; }
        }

        public string SourceIds
        {
            get { return this.sourceIds; }
            set { this.sourceIds = value; }
        }

        public string ExtName
        {
            get { return this.extName; }
            set { this.extName = value; }
        }

        public string School
        {
            get { return this.school; }
            set { this.school = value; }
        }

        public string TeacherName
        {
            get { return this.teacherName; }
            set { this.teacherName = value; }
        }

        public string TeacherDescription
        {
            get { return this.teacherDescription; }
            set { this.teacherDescription = value; }
        }

        /// <summary>
        /// 预览图片
        /// </summary>
        public string Pic
        {
            get { return this.pic; }
            set { this.pic = value; }
        }

        public string PCPath
        {
            get { return this.pcPath; }
            set { this.pcPath = value; }
        }

        /// <summary>
        /// 是否已经被更新过
        /// </summary>
        public string OverWrite
        {
            get { return this.overWrite; }
            set { this.overWrite = value; }
        }

        public string IsDel
        {
            get { return this.isDel; }
            set { this.isDel = value; }
        }

        public string InnerFileName
        {
            get { return this.innerFileName; }
            set { this.innerFileName = value; }
        }

        public string MD5Value
        {
            get { return this.md5Value; }
            set { this.md5Value = value; }
        }

        /// <summary>
        /// "1"：下载完成后可直接播放
        /// </summary>
        public string Isplay
        {
            get { return this.isplay; }
            set { this.isplay = value; }
        }

        public string SN
        {
            get { return this.sn; }
            set { this.sn = value; }
        }

        public string News
        {
            get { return this.news; }
            set { this.news = value; }
        }

        public string InputOutputFlag
        {
            get { return this.inputOutputFlag; }
            set { this.inputOutputFlag = value; }
        }

        /// <summary>
        /// 日期文本转为时间，不能识别的为最小时间
        /// </summary>
        internal static DateTime ParseTime(string text)
        {
            DateTime time;
            if (DateTime.TryParse(text, out time))
            {
                return time;
            }
            return DateTime.MinValue;
        }
    }
}
