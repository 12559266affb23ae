/*
 * Holds the grade and publisher chosen as search filters; both start as empty strings, and the
 * setters accept any value unchecked.
 */
namespace BBKEDUSoftApp
{
    /// <summary>
    /// 检索条件中选中的年级和出版社（"" 为不限）
    /// </summary>
    public class SelectHelp
    {
        private string grade = "";
        private string publish = "";

        public string Grade
        {
            get { return this.grade; }
            set { this.grade = value; }
        }

        public string Publish
        {
            get { return this.publish; }
            set { this.publish = value; }
        }
    }
}
