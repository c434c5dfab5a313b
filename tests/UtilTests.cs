/*
 * Exercises the Util helpers: reading a typed point, swapping the decimal and thousands
 * separators, splitting tokens, and the name, folder and file helpers. The file tests run in a new
 * temporary folder. It also checks the angle conversions, the OS name, the beep and a bundled
 * bitmap resource.
 */
using System;
using System.Collections;
using System.IO;
using lorrira;
using Xunit;

public class UtilTests
{
    [Fact]
    public void ReadPoint_ReadsCoordinatesOrADistanceTowardTheCrosshair()
    {
        DBase DB = new DBase();
        Point2D dp;
        PointInfo info;
        // Two numbers are read as absolute x,y and set HasY.
        Assert.True(Util.ReadPoint(ref DB, "3,4", out dp, new Point2D(1, 1), new Point2D(1, 10), out info));
        DrawingTests.AssertPoint(3, 4, dp);
        Assert.True(info.HasY);
        // A single number is a distance from the base point (1,1) toward the crosshair (1,10), so
        // 5 gives (1,6).
        Assert.True(Util.ReadPoint(ref DB, "5", out dp, new Point2D(1, 1), new Point2D(1, 10), out info));
        DrawingTests.AssertPoint(1, 6, dp);
        Assert.False(info.HasY);
        Assert.False(Util.ReadPoint(ref DB, "", out dp, new Point2D(1, 1), new Point2D(1, 10), out info));
    }

    [Fact]
    public void Separators_AndTokens()
    {
        string s = "1.234,5";
        // With false, dots and commas swap places; with true, DecimalToCommaSeparator leaves the
        // string unchanged.
        Util.CommaToDecimalSeparator(false, ref s);
        Assert.Equal("1,234.5", s);
        s = "2.5";
        Util.DecimalToCommaSeparator(true, ref s);
        Assert.Equal("2.5", s);
        Util.DecimalToCommaSeparator(false, ref s);
        Assert.Equal("2,5", s);
        // The token index starts at 0, and an index past the last token gives null.
        Assert.Equal("b", Util.GetToken("a,b", ",", 1));
        Assert.Null(Util.GetToken("a", ",", 1));
    }

    [Fact]
    public void FileHelpers_NameFoldersAndRenameToBak()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Assert.True(Util.CreateFolder(dir));
        // Creating a folder that already exists gives false.
        Assert.False(Util.CreateFolder(dir));
        File.WriteAllText(Path.Combine(dir, "a.dxf"), "");
        File.WriteAllText(Path.Combine(dir, "b.txt"), "");
        Assert.Equal("a", Util.JustName(Path.Combine(dir, "a.dxf")));
        Assert.Equal("a.dxf", Util.JustNameExt(Path.Combine(dir, "a.dxf")));
        // JustPath keeps the trailing backslash.
        Assert.Equal(dir + @"\", Util.JustPath(Path.Combine(dir, "a.dxf")));
        ArrayList files;
        Util.CollectFiles(out files, dir, "*.dxf");
        Assert.Single(files);

        // Matching files are renamed to .bak rather than removed, and other files stay.
        Util.DeleteAllFiles(dir, "*.dxf");
        Assert.True(File.Exists(Path.Combine(dir, "a.bak")));
        Assert.False(File.Exists(Path.Combine(dir, "a.dxf")));
        Assert.True(File.Exists(Path.Combine(dir, "b.txt")));
    }

    [Fact]
    public void Angles_DegreesAndRadians()
    {
        Assert.Equal(Math.PI, Util.ToRad(180.0), 12);
        Assert.Equal(90.0, Util.ToDeg(Math.PI / 2), 12);
    }

    [Fact]
    public void System_NoWindowsNameElsewhereAndABeep()
    {
        Assert.Equal("", Util.GetOS());
        Util.MessageBeep();
    }

    [Fact]
    public void Resources_Print16IsA16By16Bitmap()
    {
        System.Drawing.Bitmap icon = CADEngineCameo.NET.Properties.Resources.Print16;
        Assert.Equal(16, icon.Width);
        Assert.Equal(16, icon.Height);
    }
}
