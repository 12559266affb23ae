// Stand-in for the maker's common library (SmartDownModel), written from this program's calls.
using System;

namespace common
{
    /// <summary>
    /// 目录中的一条资料：所在的节点路径、机器中的存放路径和课件
    /// </summary>
    public class SmartDownModel
    {
        private Course course;
        private string node1 = "";
        private string node2 = "";
        private string node3 = "";
        private string node4 = "";
        private string node5 = "";
        private string node6 = "";
        private string machinePath = "";
        private string filePath = "";
        private string sn;
        private string ordernum = "";
        private string courseTitle = "";
        private string coursefeature = "";
        private string courseRecommand = "";
        private string chapters_0 = "";
        private string chapters_1 = "";
        private string chapters_2 = "";

        public Course Course
        {
            get { return this.course; }
            set { this.course = value; }
        }

        public string Node1
        {
            get { return this.node1; }
            set { this.node1 = value; }
        }

        public string Node2
        {
            get { return this.node2; }
            set { this.node2 = value; }
        }

        public string Node3
        {
            get { return this.node3; }
            set { this.node3 = value; }
        }

        public string Node4
        {
            get { return this.node4; }
            set { this.node4 = value; }
        }

        public string Node5
        {
            get { return this.node5; }
            set { this.node5 = value; }
        }

        public string Node6
        {
            get { return this.node6; }
            set { this.node6 = value; }
        }

        public string MachinePath
        {
            get { return this.machinePath; }
            set { this.machinePath = value; }
        }

        /// <summary>
        /// 课件编号（树节点按编号建索引）
        /// </summary>
        public string Id
        {
            get { return this.course.Id; }
        }

        /// <summary>
        /// 课件下载地址（树节点按地址建索引）
        /// </summary>
        public string Url
        {
            get { return this.course.Url; }
        }

        public string FileId
        {
            get { return this.course.Id; }
        }

        /// <summary>
        /// 目录表中加密的下载地址
        /// </summary>
        public string FilePath
        {
            get { return this.filePath; }
            set { this.filePath = value; }
        }

        /// <summary>
        /// 在章节中的序号
        /// </summary>
        public string SN
        {
            get { return this.sn; }
            set { this.sn = value; }
        }

        public string Ordernum
        {
            get { return this.ordernum; }
            set { this.ordernum = value; }
        }

        public string CourseTitle
        {
            get { return this.courseTitle; }
            set { this.courseTitle = value; }
        }

        public string Coursefeature
        {
            get { return this.coursefeature; }
            set { this.coursefeature = value; }
        }

        public string CourseRecommand
        {
            get { return this.courseRecommand; }
            set { this.courseRecommand = value; }
        }

        public string Chapters_0
        {
            get { return this.chapters_0; }
            set { this.chapters_0 = value; }
        }

        public string Chapters_1
        {
            get { return this.chapters_1; }
            set { this.chapters_1 = value; }
        }

        public string Chapters_2
        {
            get { return this.chapters_2; }
            set { this.chapters_2 = value; }
        }

        /// <summary>
        /// 加入下载列表的时间
        /// </summary>
        public DateTime DataAddTimeDateTime
        {
            get { return Course.ParseTime(this.course.DataAddTime); }
        }
    }
}
