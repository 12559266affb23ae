// Stand-in for the maker's common library (Teacher), written from this program's calls.
namespace common
{
    /// <summary>
    /// 名师：所在学校、简介、照片和教学成绩
    /// </summary>
    public class Teacher
    {
        private string teacherId = "";
        private string name = "";
        private string school = "";
        private string baseIntro = "";
        private string photoPath = "";
        private string grade = "";
        private string subject = "";
        private string studentGrade = "";
        private string experience = "";
        private string honor = "";

        public string TeacherId
        {
            get { return this.teacherId; }
            set { this.teacherId = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string School
        {
            get { return this.school; }
            set { this.school = value; }
        }

        public string BaseIntro
        {
            get { return this.baseIntro; }
            set { this.baseIntro = value; }
        }

        public string PhotoPath
        {
            get { return this.photoPath; }
            set { this.photoPath = value; }
        }

        public string Grade
        {
            get { return this.grade; }
            set { this.grade = value; }
        }

        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }

        public string StudentGrade
        {
            get { return this.studentGrade; }
            set { this.studentGrade = value; }
        }

        public string Experience
        {
            get { return this.experience; }
            set { this.experience = value; }
        }

        public string Honor
        {
            get { return this.honor; }
            set { this.honor = value; }
        }
    }
}
