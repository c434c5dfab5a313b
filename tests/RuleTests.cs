/*
 * Checks the entity geometry and colour rules against a fresh DBase. The Arc helper puts three
 * points on the unit circle about the origin, so the expected centres, angles and bounds are plain
 * trigonometry. Arcs are tested for GetArcData and GetBounds, texts and inserts for GetBounds, and
 * point objects for the pen manager's colours. Inserts need the DBase, because their bounds come
 * from the block definition held in m_SymDefs.
 */
using System;
using lorrira;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Angles are in degrees; point 1 is the middle point the arc runs through, so it fixes the
    /// direction between points 0 and 2.
    /// </summary>
    private static Arc2D Arc(double a0, double a1, double a2)
    {
        Arc2D arc = new Arc2D();
        arc.SetPoint(0, Math2D.PolarPoint(new Point2D(0, 0), 1, Math2D.DegToRad(a0)));
        arc.SetPoint(1, Math2D.PolarPoint(new Point2D(0, 0), 1, Math2D.DegToRad(a1)));
        arc.SetPoint(2, Math2D.PolarPoint(new Point2D(0, 0), 1, Math2D.DegToRad(a2)));
        return arc;
    }

    [Fact]
    public void ArcData_SignedSweepAndDegenerateArcs()
    {
        Point2D center;
        double radius, start, extent;
        Assert.True(Arc(0, 90, 180).GetArcData(out center, out radius, out start, out extent));
        DrawingTests.AssertPoint(0, 0, center);
        Assert.Equal(1.0, radius, 9);
        Assert.Equal(Math.PI, extent, 9);
        // Reversing the points gives a start of 180 degrees and an extent of minus pi, so the sign
        // of the extent carries the direction.
        Assert.True(Arc(180, 90, 0).GetArcData(out center, out radius, out start, out extent));
        Assert.Equal(Math.PI, start, 9);
        Assert.Equal(-Math.PI, extent, 9);

        // Collinear points and a first point equal to the last one both give false instead of arc
        // data.
        Arc2D flat = new Arc2D();
        flat.SetPoint(0, new Point2D(0, 0));
        flat.SetPoint(1, new Point2D(1, 1));
        flat.SetPoint(2, new Point2D(2, 2));
        Assert.False(flat.GetArcData(out center, out radius, out start, out extent));
        flat.SetPoint(2, new Point2D(0, 0));
        Assert.False(flat.GetArcData(out center, out radius, out start, out extent));
    }

    [Fact]
    public void Bounds_OfArcsTextsAndInserts()
    {
        DBase DB = new DBase();
        // the top of the circle lies between the points, whichever way the arc runs
        Assert.Equal(1.0, Arc(0, 45, 135).GetBounds(ref DB).UR().y, 9);
        Assert.Equal(1.0, Arc(135, 45, 0).GetBounds(ref DB).UR().y, 9);
        // From 135 through 180 to 225 degrees no quarter-circle peak lies inside the sweep, so the
        // top bound is sin 135, about 0.707.
        Assert.Equal(Math.Sin(Math2D.DegToRad(135)), Arc(135, 180, 225).GetBounds(ref DB).UR().y, 9);

        Text2D text = new Text2D();
        text.SetPoint(0, new Point2D(0, 0));
        text.SetHeight(2);
        text.SetAngle(Math.PI / 2);
        // With a height of 2 and a turn of 90 degrees, the text extends toward -x, so the
        // lower-left corner is (-2, 0).
        DrawingTests.AssertPoint(-2, 0, text.GetBounds(ref DB).LL());

        DB.m_SymDefs.NewDef("B", new Point2D(1, 1));
        EntList EL;
        DB.m_SymDefs.GetDef(out EL, "B");
        Entity line = new Line2D();
        line.SetPoint(0, new Point2D(1, 1));
        line.SetPoint(1, new Point2D(3, 1));
        EL.Add(ref line);
        Insert2D insert = new Insert2D();
        insert.SetPoint(0, new Point2D(10, 0));
        insert.SetName("B");
        insert.SetScaleX(2);
        insert.SetAngle(Math.PI / 2);
        // The line runs 2 units along +x from the base point (1,1). Scaled by 2 it is 4 long,
        // turned 90 degrees it points along +y, and moved to (10,0) it runs from (10,0) to (10,4).
        BRect2D br = new BRect2D() + insert.GetBounds(ref DB);
        DrawingTests.AssertPoint(10, 0, br.LL());
        DrawingTests.AssertPoint(10, 4, br.UR());
        // With an unknown block name, the bounds fall back to the insertion point.
        insert.SetName("MISSING");
        DrawingTests.AssertPoint(10, 0, insert.GetBounds(ref DB).UR());
    }

    [Fact]
    public void PenMgr_IndexColoursAndTrueColours()
    {
        DBase DB = new DBase();
        Entity e = new PointObject2D();
        int[][] expected =
        {
            new[] { 0, 0, 0, 0 }, new[] { 1, 255, 0, 0 }, new[] { 8, 128, 128, 128 }, new[] { 11, 255, 127, 127 },
            new[] { 20, 255, 63, 0 }, new[] { 92, 0, 165, 0 }, new[] { 250, 51, 51, 51 }
        };
        foreach (int[] c in expected)
        {
            e.SetColor(c[0]);
            Assert.Equal(System.Drawing.Color.FromArgb(c[1], c[2], c[3]), DB.m_PenMgr.GetColor(ref e));
        }
        // Once UseRGB is set, the true colour replaces the index colour.
        e.SetRGB(1, 2, 3);
        e.SetUseRGB(true);
        Assert.Equal(System.Drawing.Color.FromArgb(1, 2, 3), DB.m_PenMgr.GetColor(ref e));
    }
}
