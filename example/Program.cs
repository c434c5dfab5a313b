/*
 * Loads the first argument's file into a new DBase with one of three DWGRead calls, picked by the
 * third argument. It prints each block definition's entity count and each model entity's kind,
 * layer and first point, then saves the DBase to the second argument.
 */
using System;
using lorrira;

// Reads a drawing (at a point, or its block definitions only), prints what it holds and writes it out:
//   mono Example.exe IN OUT [x,y | defs]
public class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Example.exe IN OUT [x,y | defs]");
            // Exit code 2 means too few arguments, 1 a failed load or save, and 0 success.
            return 2;
        }
        DBase DB = new DBase();
        bool ok;
        if (args.Length < 3)
        {
            ok = DWGRead.LoadDWG(ref DB, args[0]);
        }
        else if (args[2] == "defs")
        {
            ok = DWGRead.LoadDWGDefs(ref DB, args[0]);
        }
        else
        {
            Point2D dp;
            PointInfo info;
            // Because of &&, the file is read only when the point text parses; both reference
            // points given are (0,0), and the parsed info is not used.
            ok = Util.ReadPoint(ref DB, args[2], out dp, new Point2D(0, 0), new Point2D(0, 0), out info)
                && DWGRead.LoadDWGWithPoint(ref DB, args[0], dp);
        }
        Console.WriteLine("load: " + ok);
        if (!ok)
        {
            return 1;
        }

        for (int i = 0; i < DB.m_SymDefs.Count; i++)
        {
            string name;
            EntList EL;
            DB.m_SymDefs.GetDefName(i, out name);
            DB.GetSymEntList(out EL, name);
            Console.WriteLine("block " + name + ": " + EL.Count + " entities");
        }
        for (int i = 0; i < DB.GetCount(); i++)
        {
            Entity e = DB.m_EntList[i];
            Point2D dp = e.GetPoint(0);
            Console.WriteLine("kind " + e.GetKind() + " layer " + e.GetLayer() + " at " + dp.x + "," + dp.y);
        }

        ok = DWGWrite.SaveDWG(ref DB, args[1]);
        Console.WriteLine("save: " + ok);
        return ok ? 0 : 1;
    }
}
