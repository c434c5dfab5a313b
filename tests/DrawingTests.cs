using System;
using System.IO;
using System.Linq;
using lorrira;
using Xunit;

public class DrawingTests
{
    // two layers (WALLS red), the block DOOR, and in model space a line, arc, circle, point, text,
    // insert, an LWPOLYLINE with one bulge and an aligned dimension drawn by the anonymous block *D1
    internal static readonly string Drawing = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drawing.dxf");

    internal static void AssertPoint(double x, double y, Point2D dp)
    {
        Assert.Equal(x, dp.x, 6);
        Assert.Equal(y, dp.y, 6);
    }

    private static int[] Kinds(EntList EL)
    {
        return Enumerable.Range(0, EL.Count).Select(i => EL[i].GetKind()).ToArray();
    }

    [Fact]
    public void LoadDWG_ReadsLayersBlocksAndEntities()
    {
        DBase DB = new DBase();
        Assert.True(DWGRead.LoadDWG(ref DB, Drawing));

        int walls = -1;
        Assert.True(DB.m_LayerMgr.Find(ref walls, "WALLS"));
        Assert.Equal(1, walls);
        Assert.Equal(1, DB.m_SymDefs.Count);
        EntList door;
        Assert.True(DB.m_SymDefs.GetDef(out door, "DOOR"));
        AssertPoint(1, 1, DB.m_SymDefs.GetBasePoint(0));
        Assert.Equal(1, door.Count);

        EntList EL = DB.m_EntList;
        // the polyline gives an arc and a line, the dimension the line of its block
        Assert.Equal(new[] { 1, 8, 3, 2, 7, 14, 8, 1, 1 }, Kinds(EL));

        // by layer: the colour of WALLS (62 -1, red turned off); xdata 16-bit values by position,
        // 32-bit ones into slots in their own order
        Entity line = EL[0];
        Assert.Equal(1, line.GetLayer());
        Assert.True(line.GetUseRGB());
        Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), line.GetRGB());
        Assert.Equal(5, line.GetWidth());
        Assert.Equal(2, line.GetLType());
        Assert.Equal(100, line.GetXData(0));
        Assert.Equal(200, line.GetXData(1));

        // 350 to 10 degrees runs through 0
        Assert.False(EL[1].GetUseRGB());
        Assert.Equal(3, EL[1].GetColor());
        AssertPoint(2, 0, EL[1].GetPoint(1));

        Assert.Equal(System.Drawing.Color.FromArgb(0x10, 0x20, 0x30), EL[2].GetRGB());
        AssertPoint(6, 5, EL[2].GetPoint(1));
        // true white is read as black
        Assert.True(EL[3].GetUseRGB());
        Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 0), EL[3].GetRGB());

        Text2D text = (Text2D)EL[4];
        Assert.Equal("Hi", text.GetText());
        Assert.Equal(0.5, text.GetTextSettings().m_Height);
        Assert.Equal(Math.PI / 2, text.GetTextSettings().m_Angle, 9);
        Insert2D insert = (Insert2D)EL[5];
        Assert.Equal("DOOR", insert.GetName());
        Assert.Equal(2.0, insert.GetScaleY());

        // a bulge of 1 is a counter-clockwise half circle, below a chord drawn toward +x
        AssertPoint(2, 8, EL[6].GetPoint(1));
        AssertPoint(4, 14, EL[7].GetPoint(1));
        Assert.Equal(1, EL[8].GetLayer());
        AssertPoint(25, 20, EL[8].GetPoint(1));
    }

    [Fact]
    public void LoadDWG_MissingOrUnreadableFile_GivesFalse()
    {
        DBase DB = new DBase();
        Assert.False(DWGRead.LoadDWG(ref DB, Drawing + ".missing"));
        string broken = Path.GetTempFileName();
        File.WriteAllText(broken, "AC1015 not a drawing");
        Assert.False(DWGRead.LoadDWG(ref DB, broken));
        Assert.False(DWGRead.LoadDWGDefs(ref DB, broken));
    }

    [Fact]
    public void LoadDWGWithPoint_MovesOnlyTheNewEntities()
    {
        DBase DB = new DBase();
        Assert.True(DWGRead.LoadDWG(ref DB, Drawing));
        Assert.True(DWGRead.LoadDWGWithPoint(ref DB, Drawing, new Point2D(100, 100)));
        Assert.Equal(18, DB.GetCount());
        AssertPoint(-1, -2, DB.m_EntList[0].GetPoint(0));
        // the line's start is the lower-left corner of the drawing
        AssertPoint(100, 100, DB.m_EntList[9].GetPoint(0));

        string empty = Path.GetTempFileName() + ".dxf";
        DBase none = new DBase();
        Assert.True(DWGWrite.SaveDWG(ref none, empty));
        Assert.False(DWGRead.LoadDWGWithPoint(ref DB, empty, new Point2D(0, 0)));
    }

    [Fact]
    public void LoadDWGDefs_ReadsBlocksOnlyAndKeepsExistingDefinitions()
    {
        DBase DB = new DBase();
        Assert.True(DWGRead.LoadDWGDefs(ref DB, Drawing));
        Assert.True(DWGRead.LoadDWGDefs(ref DB, Drawing));
        Assert.Equal(0, DB.GetCount());
        Assert.Equal(1, DB.m_SymDefs.Count);
        EntList door;
        Assert.True(DB.m_SymDefs.GetDef(out door, "DOOR"));
        Assert.Equal(1, door.Count);
    }

    [Fact]
    public void SaveDWG_WritesWhatLoadDWGReadsBack()
    {
        DBase DB = new DBase();
        Assert.True(DWGRead.LoadDWG(ref DB, Drawing));
        // a line missing its end point is not written
        Entity unfinished = new Line2D();
        unfinished.SetPoint(0, new Point2D(0, 0));
        DB.m_EntList.Add(ref unfinished);

        string file = Path.GetTempFileName() + ".dwg";
        Assert.True(DWGWrite.SaveDWG(ref DB, file));
        DBase back = new DBase();
        Assert.True(DWGRead.LoadDWG(ref back, file));

        Assert.Equal(new[] { 1, 8, 3, 2, 7, 14, 8, 1, 1 }, Kinds(back.m_EntList));
        EntList door;
        Assert.True(back.m_SymDefs.GetDef(out door, "DOOR"));
        Assert.Equal(1, door.Count);
        // layers are named by number; colours come from the pen manager, black as index 250
        int layer = -1;
        Assert.True(back.m_LayerMgr.Find(ref layer, "1"));
        Assert.Equal(layer, back.m_EntList[0].GetLayer());
        Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0), back.m_EntList[1].GetRGB());
        Assert.Equal(250, back.m_EntList[3].GetColor());
        AssertPoint(2, 0, back.m_EntList[1].GetPoint(1));
        AssertPoint(2, 8, back.m_EntList[6].GetPoint(1));
        Assert.Equal("Hi", ((Text2D)back.m_EntList[4]).GetText());
        Assert.Equal(2.0, ((Insert2D)back.m_EntList[5]).GetScaleX());
    }

    [Fact]
    public void SaveDWG_IntoMissingFolder_GivesFalse()
    {
        DBase DB = new DBase();
        Assert.False(DWGWrite.SaveDWG(ref DB, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.dxf")));
    }
}
