/*
 * Writes small XML catalogues to temporary files and checks what ReadXMLClass returns for machine
 * types, machine ids, update times and teacher descriptions.
 */
using System.Collections.Generic;
using System.IO;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// MACHINETYPE.EDBC and Stat.EDBC stay XML files; ReadXMLClass reads them by column position.
    /// </summary>
    public class ReadXMLClassTests
    {
        [Fact]
        public void MachineTypesAndUpdateTimesAreReadFromTheXmlCatalogues()
        {
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string machineType = Path.Combine(directory, "MACHINETYPE.EDBC");
            string stat = Path.Combine(directory, "Stat.EDBC");
            // There are two machine types: 101 is the code for BOOK2, and 205 is the code that
            // links the second type to the Stat row.
            File.WriteAllText(machineType, "<MachineTypes>"
                + "<MachineType><Id>1</Id><Name>点读机</Name><Code>101</Code><Address>BOOK2</Address></MachineType>"
                + "<MachineType><Id>2</Id><Name>视频学习机</Name><Code>205</Code><Address>视频学习机 H1</Address></MachineType>"
                + "</MachineTypes>");
            File.WriteAllText(stat, "<Stats><Stat><Code>205</Code><New>2012-06-02 08:00:00</New><Old>2012-05-01 08:00:00</Old></Stat></Stats>");
            ReadXMLClass reader = new ReadXMLClass();

            Dictionary<string, string> machines = reader.LoadMachineTypeXML(machineType);
            string id = reader.GetMachineIdFromMachineName(machineType, "BOOK2");
            // The name passed here has no space, but the Address has one, so the lookup is
            // expected to match across that space and then reach the Stat row through code 205.
            string[] times = reader.GetUpdateLastTimeFromMachineName(stat, machineType, "视频学习机H1");

            Assert.Equal("点读机", machines["BOOK2"]);
            Assert.Equal("视频学习机", machines["视频学习机 H1"]);
            Assert.Equal("101", id);
            // The pair comes back in New, Old order.
            Assert.Equal(new[] { "2012-06-02 08:00:00", "2012-05-01 08:00:00" }, times);
            Directory.Delete(directory, true);
        }

        [Fact]
        public void ATeachersEmptySectionEndsAtTheNextHeading()
        {
            string file = Path.GetTempFileName();
            // &#13;&#10; is an XML character reference for a carriage return and a line feed, so D
            // holds three lines: the experience heading, the honour heading and one honour line.
            File.WriteAllText(file, "<TeacherDescribes><TeacherDescribe><ID>7</ID><NAME>王明</NAME><SCHOOL>黄冈中学</SCHOOL><B/>"
                + "<D>教学经验：&#13;&#10;所获荣誉：&#13;&#10;省级优秀教师</D><P/><S/><G>一年级</G><J>语文</J></TeacherDescribe></TeacherDescribes>");

            common.Teacher teacher = new ReadXMLClass().LoadTeacherDescribesList(file)["黄冈中学"]["王明"];

            // Experience is empty because the 教学经验 heading is followed directly by the next
            // heading.
            Assert.Equal("", teacher.Experience);
            Assert.Equal("省级优秀教师", teacher.Honor);
            Assert.Equal("一年级", teacher.Grade);
            File.Delete(file);
        }
    }
}
