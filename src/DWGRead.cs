/*
 * Reads a DWG file through the Teigha libraries and converts its drawing objects into lorrira
 * entities stored in a DBase. LoadDWG, LoadDWGDefs and LoadDWGWithPoint all call LoadDWGCore.
 * LoadDWGCore opens the file, registers every layer name with the DBase layer manager, turns each
 * named block into a symbol definition, and, unless only definitions are wanted, converts model
 * space into DB.m_EntList. Each object goes through ConvertEntity, which picks a lorrira type by
 * its runtime class name and then calls AssignBaseProperties for xdata, colour and layer. Layers
 * are registered before any entity is converted, because the layer lookup by name depends on that
 * table.
 */
using Teigha.Geometry;
using Teigha.DatabaseServices;
using lorrira;
using System;
using System.Windows.Forms;
using Teigha.Runtime;
using Teigha.Colors;
using Entity = lorrira.Entity;



/// <summary>
/// Static helper class with no state of its own; all results go into the DBase and EntList passed
/// by reference.
/// </summary>
public class DWGRead
{
    //------------------------------------------------------------------------
    private static void SetRGB(ref Entity pLorrira, int r, int g, int b)
    {
        // Pure white (255,255,255) is stored as black (0,0,0); every other colour passes through
        // unchanged.
        if ((r == 255) && (g == 255) && (b == 255))
        {
            r = 0;
            g = 0;
            b = 0;
        }
        pLorrira.SetRGB(r, g, b);
        // Enables the RGB colour, so the entity uses this colour rather than an indexed one.
        pLorrira.SetUseRGB(true);
    }
    //------------------------------------------------------------------------
    private static void AssignBaseProperties(ref DBase DB, ref Entity pLorrira, ref Teigha.DatabaseServices.Entity pDwg, ref Teigha.DatabaseServices.Database pDb)
    {
        //
        // assign extended xdata
        //
        ResultBuffer xd = pDwg.XData;
        // Xdata is read in order, and its position matters: 16-bit integers are matched by how
        // many came before them, and 32-bit integers are stored at consecutive slots.
        if (xd != null)
        {
            int count = 0;
            // Counts 16-bit integers seen so far; the first sets width, the second sets line type,
            // and any later ones are counted but ignored.
            int StackIndex = 0;
            ResultBufferEnumerator iter = xd.GetEnumerator();
            while (iter.MoveNext())
            {
                TypedValue value = iter.Current;
                int nCode = value.TypeCode;
                object anyValue = value.Value;
                // Only polylines check the xdata X coordinate. If the stored point lies more than
                // 0.0001 from the entity's first point, the point order is reversed so the
                // polyline starts at the stored point.
                if ((nCode == (int)DxfCode.ExtendedDataXCoordinate) && (pLorrira.GetKind() == Entity.POLY))
                {
                    Point3d p3d = (Point3d)anyValue;
                    Point2D p2d_1 = new Point2D(p3d.X, p3d.Y);
                    Point2D p2d_2 = pLorrira.GetPoint(0);
                    if (Math2D.Dist(p2d_1, p2d_2) > 0.0001)
                    {
                        pLorrira.ReversePoints();
                    }
                }
                else if (nCode == (int)DxfCode.ExtendedDataInteger16)
                {
                    short n16 = (short)anyValue;
                    if (StackIndex == 0)
                    {
                        pLorrira.SetWidth(n16);
                    }
                    else if (StackIndex == 1)
                    {
                        pLorrira.SetLType(n16);
                    }
                    StackIndex++;
                }
                else if (nCode == (int)DxfCode.ExtendedDataInteger32)
                {
                    int n32 = (int)anyValue;
                    // Stores each 32-bit value at the next free slot, 0, 1, 2 and so on, in the
                    // order the xdata lists them.
                    pLorrira.SetXData(count, n32);
                    count++;
                }
            }
        }

        //
        // assign color attribute
        //
        if (pDwg.Color.ColorMethod == ColorMethod.ByLayer)
        {
            // For ByLayer colour, the RGB of the entity's layer record is used instead of a colour
            // on the entity itself.
            ObjectId ObjLayerId = pDwg.LayerId;

            LayerTable pTableLayers = (LayerTable)pDb.LayerTableId.GetObject(OpenMode.ForRead);
            if (pTableLayers.Has(ObjLayerId))
            {
                // Walks the layer table to find the record whose id matches the entity's layer,
                // and stops after the first match.
                foreach (ObjectId id in pTableLayers)
                {
                    if (id == ObjLayerId)
                    {
                        using (LayerTableRecord pLayerRecord = (LayerTableRecord)id.GetObject(OpenMode.ForRead))
                        {
                            int r = pLayerRecord.Color.ColorValue.R;
                            int g = pLayerRecord.Color.ColorValue.G;
                            int b = pLayerRecord.Color.ColorValue.B;
                            SetRGB(ref pLorrira, r, g, b);
                            break;
                        }
                    }
                }
            }
            pTableLayers.Dispose();
        }
        else
        {
            short nColor = pDwg.Color.ColorIndex;
            // An index from 0 to 255 is stored as an indexed colour; any other index falls back to
            // the entity's true RGB values.
            if ((nColor >= 0) && (nColor <= 255))
            {
                pLorrira.SetColor(nColor);
            }
            else
            {
                int r = pDwg.Color.ColorValue.R;
                int g = pDwg.Color.ColorValue.G;
                int b = pDwg.Color.ColorValue.B;
                SetRGB(ref pLorrira, r, g, b);
            }
        }


        //
        // assign layer name
        //

        int layer = 0;
        String layerName = pDwg.Layer;

        {
            int newLayer = 0;
            // Looks up the index that LoadDWGCore gave this layer name; if the name is not found,
            // layer stays 0.
            if (DB.m_LayerMgr.Find(ref newLayer, layerName))
            {
                layer = newLayer;
            }
        }

        // Layer indices outside 0 to 1023 are replaced by 0 before they are stored.
        if (layer < 0 || layer > 1023)
        {
            layer = 0;
        }

        pLorrira.SetLayer(layer);
    }
    //------------------------------------------------------------------------
    private static void ConvertEntity(ref DBase DB, ref EntList EL, ref Teigha.DatabaseServices.Entity pDwg, ref Teigha.DatabaseServices.Database pDb)
    {
        // Any exception while converting a single entity is swallowed, so one bad object drops
        // only itself and the load goes on.
        try
        {
            // Chooses the conversion by the runtime class name rather than by a type test, so
            // classes without a case are skipped quietly.
            String name = pDwg.GetRXClass().Name;

           
            switch (name)
            {
                case "AcDbLine":
                    {
                        Teigha.DatabaseServices.Line pDwgLine = (Teigha.DatabaseServices.Line)pDwg;
                        Point2D p1 = new Point2D(pDwgLine.StartPoint.X, pDwgLine.StartPoint.Y);
                        Point2D p2 = new Point2D(pDwgLine.EndPoint.X, pDwgLine.EndPoint.Y);
                        Entity pLorrira = new Line2D();
                        pLorrira.SetPoint(0, p1);
                        pLorrira.SetPoint(1, p2);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;

                case "AcDbArc":
                    {
                        Teigha.DatabaseServices.Arc pDwgArc = (Teigha.DatabaseServices.Arc)pDwg;
                        Point2D center = new Point2D(pDwgArc.Center.X, pDwgArc.Center.Y);
                        double radius = pDwgArc.Radius;
                        double startAng = pDwgArc.StartAngle;
                        double endAng = pDwgArc.EndAngle;
                        // Angles are in radians and the arc runs from start to end angle. A
                        // negative span wraps by a full turn (2π). Example: start 5.5 and end 0.5
                        // give -5.0 + 6.2832 = 1.2832, so the midpoint lies at 5.5 + 0.6416 =
                        // 6.1416.
                        double angLen = endAng - startAng;
                        if (angLen < 0.0)
                        {
                            angLen = angLen + 6.283185307179586;
                        }
                        // The arc is stored as three points on the curve: start, the angular
                        // midpoint and end. The midpoint fixes which way the arc runs.
                        Point2D start = Math2D.PolarPoint(center, radius, startAng);
                        Point2D mid = Math2D.PolarPoint(center, radius, startAng + 0.5 * angLen);
                        Point2D end = Math2D.PolarPoint(center, radius, startAng + angLen);
                        Entity pLorrira = new Arc2D();
                        pLorrira.SetPoint(0, start);
                        pLorrira.SetPoint(1, mid);
                        pLorrira.SetPoint(2, end);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;

                case "AcDbCircle":
                    {
                        Teigha.DatabaseServices.Circle pDwgCircle = (Teigha.DatabaseServices.Circle)pDwg;
                        Point2D center = new Point2D(pDwgCircle.Center.X, pDwgCircle.Center.Y);
                        // The circle is stored as its centre plus one point on the circle, so the
                        // radius is the distance between the two.
                        Point2D rim = new Point2D(pDwgCircle.EndPoint.X, pDwgCircle.EndPoint.Y);
                        Entity pLorrira = new Circle2D();
                        pLorrira.SetPoint(0, center);
                        pLorrira.SetPoint(1, rim);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;

                case "AcDbPoint":
                    {
                        Teigha.DatabaseServices.DBPoint pDwgPoint = (Teigha.DatabaseServices.DBPoint)pDwg;
                        Point2D p = new Point2D(pDwgPoint.Position.X, pDwgPoint.Position.Y);
                        Entity pLorrira = new PointObject2D();
                        pLorrira.SetPoint(0, p);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;
                // A multi-insert is converted the same way as a block reference: one Insert2D with
                // its position, rotation, X and Y scale and block name. Its rows and columns are
                // not copied.
                case "AcDbMInsertBlock":
                    {
                        Teigha.DatabaseServices.MInsertBlock pMInsertBlock = (Teigha.DatabaseServices.MInsertBlock)pDwg;
                        Point2D p = new Point2D(pMInsertBlock.Position.X, pMInsertBlock.Position.Y);
                        double rotation = pMInsertBlock.Rotation;
                        double scaleX = pMInsertBlock.ScaleFactors.X;
                        double scaleY = pMInsertBlock.ScaleFactors.Y;
                        String blkName = pMInsertBlock.Name;
                        // Insert2D stores only the block name; the geometry stays in the symbol
                        // definition that LoadDWGCore creates for that name.
                        Entity pLorrira = new Insert2D();
                        pLorrira.SetPoint(0, p);
                        ((Insert2D)pLorrira).SetAngle(rotation);
                        ((Insert2D)pLorrira).SetScaleX(scaleX);
                        ((Insert2D)pLorrira).SetScaleY(scaleY);
                        ((Insert2D)pLorrira).SetName(blkName);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;
                case "AcDbBlockReference":
                    {
                        Teigha.DatabaseServices.BlockReference pBlkRef = (Teigha.DatabaseServices.BlockReference)pDwg;
                        Point2D p = new Point2D(pBlkRef.Position.X, pBlkRef.Position.Y);
                        double rotation = pBlkRef.Rotation;
                        double scaleX = pBlkRef.ScaleFactors.X;
                        double scaleY = pBlkRef.ScaleFactors.Y;
                        String blkName = pBlkRef.Name;
                        Entity pLorrira = new Insert2D();
                        pLorrira.SetPoint(0, p);
                        ((Insert2D)pLorrira).SetAngle(rotation);
                        ((Insert2D)pLorrira).SetScaleX(scaleX);
                        ((Insert2D)pLorrira).SetScaleY(scaleY);
                        ((Insert2D)pLorrira).SetName(blkName);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;
                case "AcDbText":
                    {
                        Teigha.DatabaseServices.DBText pDwgText = (Teigha.DatabaseServices.DBText)pDwg;
                        Point2D p = new Point2D(pDwgText.Position.X, pDwgText.Position.Y);
                        double height = pDwgText.Height;
                        double rotation = pDwgText.Rotation;
                        String txt = pDwgText.TextString;
                        // Only position, rotation, height and string are copied; alignment and
                        // other text settings are not read.
                        Entity pLorrira = new Text2D();
                        pLorrira.SetPoint(0, p);
                        ((Text2D)pLorrira).SetAngle(rotation);
                        ((Text2D)pLorrira).SetHeight(height);
                        ((Text2D)pLorrira).SetText(txt);
                        AssignBaseProperties(ref DB, ref pLorrira, ref pDwg, ref pDb);
                        EL.Add(ref pLorrira);
                    }
                    break;
                case "AcDbArcDimension":
                case "AcDbPolyline":
                case "AcDb2dPolyline":
                case "AcDb3dPolyline":
                case "AcDbAlignedDimension":
                case "AcDbDiametricDimension":
                case "AcDb2LineAngularDimension":
                case "AcDbOrdinateDimension":
                case "AcDb3PointAngularDimension":
                    // Polylines and these dimension types are exploded into simpler entities, and
                    // each part goes back through ConvertEntity. Nested parts are therefore broken
                    // down again until they reach a type with its own case.
                    DBObjectCollection objSet = new DBObjectCollection();
                    try
                    {
                        // If the explode or any part throws, the inner catch ends the loop, so
                        // parts converted before the failure stay in the list and later ones are
                        // lost.
                        pDwg.Explode(objSet);
                        int i, n = objSet.Count;
                        for (i = 0; i < n; i++)
                        {
                            Teigha.DatabaseServices.Entity pPart = (Teigha.DatabaseServices.Entity)objSet[i];
                            ConvertEntity(ref DB, ref EL, ref pPart, ref pDb);
                            // Disposing the collection does not dispose the parts it holds.
                            pPart.Dispose();
                        }
                    }
                    catch
                    {
                    }
                    objSet.Dispose();
                    break;
                // These classes, the radial dimension, and every class not listed produce no
                // entity.
                case "AcDbEllipse":
                    break;
                case "AcDb3dSolid":
                    break;
                case "AcDbWipeout":
                    break;
                case "AcDbOle2Frame":
                    break;
                case "AcDbPolygonMesh":
                    break;
                case "AcDbProxyEntity":
                    break;
                case "AcDbRasterImage":
                    break;
                case "AcDbRadialDimension":
                    break;
                default:
                    break;
            } // end switch
        }
        catch
        {
        }
    }
    //------------------------------------------------------------------------
    private static void ConvertEntity(ref DBase DB, ref EntList EL, ObjectId id, ref Teigha.DatabaseServices.Database pDb)
    {
        // Opens the entity read-only for the length of the conversion and disposes it afterwards,
        // so no converted lorrira entity may keep a reference to it.
        using (Teigha.DatabaseServices.Entity pDwgEnt = (Teigha.DatabaseServices.Entity)id.GetObject(OpenMode.ForRead))
        {
            Teigha.DatabaseServices.Entity pDwg = pDwgEnt;
            ConvertEntity(ref DB, ref EL, ref pDwg, ref pDb);
        }
    }
    //------------------------------------------------------------------------
    private static ObjectId GetModelSpaceObjectId(ref Teigha.DatabaseServices.Database pDb)
    {
        // If no model-space record is found, the default ObjectId is returned.
        ObjectId id = new ObjectId();

        BlockTable pBlockTable = (BlockTable)pDb.BlockTableId.GetObject(OpenMode.ForRead);
        try
        {
            foreach (ObjectId BlockId in pBlockTable)
            {
                using (BlockTableRecord pBlockTableRecord = (BlockTableRecord)BlockId.GetObject(OpenMode.ForRead))
                {
                    // The name comparison ignores case because it upper-cases the record name
                    // before comparing.
                    if (pBlockTableRecord.Name.ToUpper() == "*MODEL_SPACE")
                    {
                        id = BlockId;
                        break;
                    }
                }
            }
        }
        finally
        {
            if (pBlockTable != null)
                pBlockTable.Dispose();
        }
        return id;
    }
    //------------------------------------------------------------------------
    private static void ConvertDWGEntityList(ref DBase DB, ref EntList EL, ObjectId idBlockRecord, ref Teigha.DatabaseServices.Database pDb)
    {
        // Converts each entity of one block table record in storage order and appends the results
        // to EL. EL is either the main entity list or a symbol definition's list.
        using (BlockTableRecord BlockRecord = (BlockTableRecord)idBlockRecord.GetObject(OpenMode.ForRead))
        {
            foreach (ObjectId Id in BlockRecord)
            {
                ConvertEntity(ref DB, ref EL, Id, ref pDb);
            }
        }
    }
    //------------------------------------------------------------------------
    public static bool LoadDWGWithPoint(ref DBase DB, string fileName, Point2D dpOffset)
    {
        // The entity count before loading is used as the index of the first entity this load
        // appends.
        int nEntries = DB.GetCount();

        bool ok = LoadDWGCore(ref DB, fileName, false);

        if (ok)
        {
            EntList EL = DB.m_EntList;
            
            BRect2D br = new BRect2D();
            int m = EL.Count;
            // The bounds are taken only over the newly appended range, so entities already in the
            // database do not move.
            if (m - nEntries > 0)
            {
                for (int i = nEntries; i < m; i++)
                {
                    Entity e = EL[i];
                    br += e.GetBounds(ref DB);
                }

                Matrix m2 = new Matrix();
                // Shifts the new entities so that the lower-left corner of their combined bounds
                // lands on dpOffset. Example: bounds with lower-left (10,20) and offset (100,0)
                // give a translation of (90,-20).
                Point2D dpAdd = dpOffset - br.LL();
                m2.ConcatTranslation(dpAdd);
                for (int i = nEntries; i < m; i++)
                {
                    EL[i].ApplyMatrix(m2);
                }
            }
            else
            {
                // A load that succeeds but adds no model-space entity is still reported as a
                // failure.
                ok = false;
            }
        }
        return ok;
    }
    //------------------------------------------------------------------------
    public static bool LoadDWG(ref DBase DB, string fileName)
    {
        bool ok = false;

        try
        {
            ok = LoadDWGCore(ref DB, fileName, false);
        }
        catch (System.Exception ex)
        {
            // Errors from LoadDWGCore are shown to the user in a message box here; LoadDWGDefs
            // returns false without showing anything.
            MessageBox.Show(ex.Message);
            ok = false;
        }

        return ok;
    }
    //------------------------------------------------------------------------
    public static bool LoadDWGDefs(ref DBase DB, string fileName)
    {
        try
        {
            // Loads only the block definitions and leaves model space out.
            return LoadDWGCore(ref DB, fileName, true);
        }
        catch
        {
            return false;
        }
    }
    //------------------------------------------------------------------------
    static private bool LoadDWGCore(ref DBase DB, string fileName, bool LoadBlocksOnly)
    {
        // A missing file returns false before any Teigha service or database is created.
        if (System.IO.File.Exists(fileName))
        {
            Teigha.DatabaseServices.Database pDb = null;

            bool ok = true;

            try
            {
                // The Teigha runtime services stay alive while the database is read and converted.
                using (var services = new Teigha.Runtime.Services())
                {
                    // The database is disposed by this using also when the read or a conversion throws.
                    using (pDb = new Teigha.DatabaseServices.Database(false, false))
                    if (pDb != null)
                    {
                        // The file is read with shared read access, so other readers can keep it
                        // open during the load.
                        pDb.ReadDwgFile(fileName, System.IO.FileShare.Read, true, "");


                        //
                        // scan and set layer data in database
                        //

                        Teigha.DatabaseServices.ObjectId tableId = pDb.LayerTableId;
                        LayerTable pTableLayers = (LayerTable)tableId.GetObject(OpenMode.ForRead);

                        // Layers get indices 0, 1, 2 and so on in the layer table's order.
                        // AssignBaseProperties later finds these indices by name, so this pass
                        // must come before any entity conversion.
                        int nTotalLayers = 0;
                        LayerMgr pLayerMgr = DB.m_LayerMgr;
                        foreach (ObjectId id in pTableLayers)
                        {
                            using (LayerTableRecord pLayerRecord = (LayerTableRecord)id.GetObject(OpenMode.ForRead))
                            {
                                String name = pLayerRecord.Name;
                                pLayerMgr.AddLayer(nTotalLayers, name);
                                nTotalLayers++;
                            }
                        }
                        pTableLayers.Dispose();




                        //
                        // scan and set blocks into database
                        //

                        tableId = pDb.BlockTableId;
                        using (BlockTable pTableBlocks = (BlockTable)tableId.GetObject(OpenMode.ForRead))
                        {
                            foreach (ObjectId id_ in pTableBlocks)
                            {
                                using (BlockTableRecord block = (BlockTableRecord)id_.GetObject(OpenMode.ForRead))
                                {
                                    String blockName=block.Name;
                                    // Only named blocks are converted. Names starting with '*',
                                    // anonymous blocks and names that already have a definition in
                                    // DB are skipped, so loading again does not replace existing
                                    // definitions.
                                    if ((blockName.Length > 0) && (blockName[0] != '*') && !(block.IsAnonymous) && !(DB.m_SymDefs.HasDef(blockName)))
                                    {
                                        Point2D dp = new Point2D(block.Origin.X, block.Origin.Y);
                                        // The definition is created at the block's origin, and its
                                        // empty entity list is then fetched by name and filled
                                        // from the block's own entities.
                                        DB.m_SymDefs.NewDef(blockName, dp);

                                        EntList EL = null;
                                        if (DB.m_SymDefs.GetDef(out EL, blockName))
                                        {
                                            ConvertDWGEntityList(ref DB, ref EL, id_, ref pDb);
                                        }
                                    }
                                }
                            }
                        }

                        // Block definitions are always loaded before model space; model space is
                        // converted only when the caller asked for more than definitions.
                        if (!LoadBlocksOnly)
                        {
                            ObjectId modelSpaceId = GetModelSpaceObjectId(ref pDb);
                            ConvertDWGEntityList(ref DB, ref DB.m_EntList, modelSpaceId, ref pDb);
                        }


                        if (pDb != null)
                        {
                            pDb.Dispose();
                            pDb = null;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure in reading or converting makes the whole load return false. Entities
                // and definitions added before the failure stay in DB.
                ok = false;
            }
            return ok;
        }
        return false;
    }
}
