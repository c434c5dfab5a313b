/*
 * Converts the program's drawing database (DBase) into a new Teigha Database and saves it as DWG,
 * DXF or DXB. SaveDWG wraps SaveDWGCore, which builds the working database, turns each symbol
 * definition into a block table record, then converts the main entity list into model space.
 * ConvertEntList walks a list and hands each valid entity to ConvertEntity. ConvertEntity builds
 * the matching Teigha entity and appends it to the target block record before setting its
 * geometry. Last, AssignProperties gives it a layer (created on demand by getLayer) and a colour
 * from the pen manager.
 */
using System;
using Teigha.Runtime;
using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.Colors;
using System.Windows.Forms;
using System.IO;

namespace lorrira
{
    /// <summary>
    /// Static only; no state is kept between calls, since everything flows through the DBase
    /// reference and the Teigha database reached from each block record.
    /// </summary>
    public class DWGWrite
    {
        /// <summary>
        /// Returns the layer id for the given name, adding the layer to the database first if the
        /// layer table lacks it, so a caller can always assign the result.
        /// </summary>
        private static ObjectId getLayer(Database pDb, string  name)
        {
            ObjectId layerId = pDb.LayerTableId;
            // Opened for write up front because the missing-layer branch adds a record to this
            // same table.
            LayerTable layerTable = (LayerTable)layerId.GetObject(OpenMode.ForWrite);
            if (layerTable.Has(name))
            {
                layerId = layerTable[name];
            }
            else
            {
                // create a new one
                short nColorIndex = 4; // ACColor::kCyan;
                string strLinetype = "CONTINUOUS";

                using (LayerTableRecord layerTableRecord = new LayerTableRecord())
                {
                    layerTableRecord.Name = name;
                    layerTableRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, nColorIndex);

                    LinetypeTable linetypeTable = (LinetypeTable)pDb.LinetypeTableId.GetObject(OpenMode.ForWrite);
                    ObjectId objectId = linetypeTable[strLinetype];
                    linetypeTable.Dispose();

                    layerTableRecord.LinetypeObjectId = objectId;

                    // New layers get the fixed colour index and the CONTINUOUS linetype looked up
                    // above, so the database must already hold that linetype.
                    layerId = layerTable.Add(layerTableRecord);
                }
            }
            layerTable.Dispose();
            return layerId;
        }

        ///**************************************************************
        ///  AssignProperties
        ///
        ///
        private static void AssignProperties(ref DBase DB, ref Teigha.DatabaseServices.Entity pDWG, ref Entity pE )
        {
            // Must run after the entity is appended to a block record, because the layer is
            // resolved through pDWG.Database, which is only set once the entity belongs to a
            // database.
            Database pDB = pDWG.Database;
            string Lay = pE.GetLayer().ToString();
            ObjectId layId = getLayer(pDB, Lay);
            bool bAdvanced = true;
            // The layer name is the text form of the source entity's layer, so layers are created
            // lazily, one per distinct name met during conversion.
            pDWG.SetLayerId(layId, bAdvanced);

            System.Drawing.Color cd = DB.m_PenMgr.GetColor(ref pE);
            Teigha.Colors.Color  color = Teigha.Colors.Color.FromColor( cd );
            // Pure black from the pen manager is written as colour index 250 rather than as a true
            // colour; every other RGB value is kept as a true colour.
            if (cd.R == 0 && cd.G == 0 && cd.B == 0)
            {
                pDWG.ColorIndex = 250;
            }
            else
            {
                pDWG.Color = color;
            }
        }

        /// <summary>
        /// All output is planar: the source 2D point becomes x, y with z fixed at 0.
        /// </summary>
        private static Teigha.Geometry.Point3d DWGPoint(Point2D dp)
        {
            return new Teigha.Geometry.Point3d(dp.x, dp.y, 0);
        }

        /// <summary>
        /// Identity mapping; lengths and radii pass through unchanged in drawing units.
        /// </summary>
        private static double DWGLength(double len)
        {
            return len;
        }

        ///**************************************************************
        ///  ConvertEntity
        ///
        ///
        private static void ConvertEntity(ref DBase DB, ref Entity pE, ObjectId blockRecordId )
        {
            // Turns one source entity into one Teigha entity inside the given block record, chosen
            // by the entity's kind code. The block record is opened for write and disposed when
            // conversion ends.
            using (BlockTableRecord space = (BlockTableRecord)blockRecordId.GetObject(OpenMode.ForWrite))
            {
                // The database is SaveDWGCore's working database, which disposes it after the save.
                Teigha.DatabaseServices.Database pDB = space.Database;
                int nKind = pE.GetKind();

                // Kind codes not listed here produce no output, so such entities are silently left
                // out of the file.
                switch (nKind)
                {
                    // These three kinds are tessellated with GeneratePoints at 0.1 and written as
                    // a fit-curve 2D polyline through the generated points.
                    case 19:
                    case 102:
                    case 124:
                        {
                            Point2DArray dptlist = pE.GeneratePoints(ref DB, 0.1);
                            Teigha.DatabaseServices.Polyline2d polyLine = new Teigha.DatabaseServices.Polyline2d();
                            polyLine.SetDatabaseDefaults(pDB);
                            // Each entity is appended to the space before its geometry and
                            // properties are set, so vertices and the layer lookup act on an
                            // object already owned by the database.
                            space.AppendEntity(polyLine);

                            polyLine.PolyType = Teigha.DatabaseServices.Poly2dType.FitCurvePoly;

                            int n = dptlist.GetCount();

                            for (int i = 0; i < n; i++)
                            {
                                Teigha.DatabaseServices.Vertex2d pnt = new Teigha.DatabaseServices.Vertex2d();
                                pnt.Position = DWGPoint(dptlist[i]);
                                polyLine.AppendVertex(pnt);
                            }
                            Teigha.DatabaseServices.Entity pD = polyLine;
                            AssignProperties(ref DB,  ref pD, ref pE);
                        }
                        break;
                    case 2:
                        {
                            Teigha.DatabaseServices.DBPoint pDBpoint = new Teigha.DatabaseServices.DBPoint();
                            pDBpoint.SetDatabaseDefaults(pDB);
                            space.AppendEntity(pDBpoint);

                            pDBpoint.Position = DWGPoint(pE.GetPoint(0));
                            Teigha.DatabaseServices.Entity pD = pDBpoint;
                            AssignProperties( ref DB, ref pD, ref pE);
                        }
                        break;
                    // A line takes its start and end from the entity's first two points.
                    case 1:
                        {
                            Teigha.DatabaseServices.Line pDBline = new Teigha.DatabaseServices.Line();
                            pDBline.SetDatabaseDefaults(pDB);

                            space.AppendEntity(pDBline);

                            pDBline.StartPoint = DWGPoint(pE.GetPoint(0) );
                            pDBline.EndPoint = DWGPoint(pE.GetPoint(1));
                            Teigha.DatabaseServices.Entity pD = pDBline;
                            AssignProperties( ref DB, ref pD, ref pE);
                        }
                        break;
                    // A circle takes its centre from point 0 and its radius from the distance to
                    // point 1; for example, points (0,0) and (3,4) give radius 5.
                    case 3:
                        {
                            Teigha.DatabaseServices.Circle pCircle = new Teigha.DatabaseServices.Circle();
                            pCircle.SetDatabaseDefaults(pDB);
                            space.AppendEntity(pCircle);

                            pCircle.Center = DWGPoint(pE.GetPoint(0));
                            pCircle.Radius = DWGLength( Math2D.Dist ( pE.GetPoint(0), pE.GetPoint(1) ) );
                            Teigha.DatabaseServices.Entity pD = pCircle;
                            AssignProperties(ref DB, ref pD, ref pE);
                        }
                        break;
                    // Arcs are emitted only when GetArcData succeeds; otherwise nothing is written
                    // for this entity.
                    case 8:
                        {
                            lorrira.Arc2D pArc = (lorrira.Arc2D)pE;
                            Point2D Center;
                            double Radius = 0;
                            double StartAng = 0;
                            double AngExtent = 0;

                            if (pArc.GetArcData(out Center, out Radius, out StartAng, out AngExtent))
                            {
                                Teigha.DatabaseServices.Arc pTArc = new Teigha.DatabaseServices.Arc();
                                pTArc.SetDatabaseDefaults(pDB);
                                space.AppendEntity(pTArc);

                                pTArc.Center = DWGPoint(Center);
                                // A negative extent marks a clockwise arc, so the ends are swapped
                                // to keep the arc running from StartAngle to EndAngle in the
                                // positive direction; start 1.0 with extent -0.5 becomes
                                // StartAngle 0.5 and EndAngle 1.0.
                                if (AngExtent < 0)
                                {
                                    pTArc.StartAngle = StartAng + AngExtent;
                                    pTArc.EndAngle = StartAng;
                                }
                                else
                                {
                                    pTArc.StartAngle = StartAng;
                                    pTArc.EndAngle = StartAng + AngExtent;
                                }
                                pTArc.Radius = DWGLength(Radius);
                                Teigha.DatabaseServices.Entity pD = pTArc;
                                AssignProperties( ref DB, ref pD, ref pE);
                            }
                        }
                        break;
                    case 14:
                        {
                            lorrira.Insert2D pInsert = (lorrira.Insert2D)pE;

                            string strName = pInsert.GetName();

                            // Inserts can only point at blocks already in the table. SaveDWGCore
                            // adds symbol definitions in index order before model space, so an
                            // insert inside a definition resolves only if its target was added
                            // earlier.
                            BlockTable bt = (BlockTable)pDB.BlockTableId.GetObject(OpenMode.ForWrite);

                            // reference may not have been defined
                            if (bt.Has(strName))
                            {
                                ObjectId blkRecId = bt[strName];

                                Teigha.DatabaseServices.BlockReference pBlock = new Teigha.DatabaseServices.BlockReference( DWGPoint( pE.GetPoint(0) ), blkRecId);
                                pBlock.SetDatabaseDefaults(pDB);
                                space.AppendEntity(pBlock);

                                // X and Y scale come from the insert; Z scale is fixed at 1.
                                pBlock.ScaleFactors = new Teigha.Geometry.Scale3d(pInsert.GetScaleX(), pInsert.GetScaleY(), 1.0);

                                pBlock.Rotation = pInsert.GetAngle();

                                Teigha.DatabaseServices.Entity pD = pBlock;

                                AssignProperties( ref DB, ref pD, ref pE);
                            }
                            bt.Dispose();
                        }
                        break;
                    // Single-line text takes its string, insertion point, height and rotation from
                    // the source text and its text settings.
                    case 7:
                        {
                            lorrira.Text2D pDText = (lorrira.Text2D)pE;
                            Teigha.DatabaseServices.DBText pDBtext = new Teigha.DatabaseServices.DBText();
                            pDBtext.SetDatabaseDefaults(pDB);
                            space.AppendEntity(pDBtext);

                            pDBtext.TextString = pDText.GetText();
                            
                            pDBtext.Position = DWGPoint(pDText.GetPoint(0));

                            pDBtext.Height = DWGLength(pDText.GetTextSettings().m_Height);
                            pDBtext.Rotation = pDText.GetTextSettings().m_Angle;
                            Teigha.DatabaseServices.Entity pD = pDBtext;
                            AssignProperties(ref DB, ref pD, ref pE);
                        }

                        break;
                }
            }
        }

        //******************************
        ///  ConvertEntList
        ///
        private static void ConvertEntList(ref DBase DB, ref EntList pEL, ObjectId blockRecordId)
        {
            // Converts every valid entity of the list into the given block record, in list order;
            // invalid entries are skipped without error.
            int n = pEL.GetCount();

            for (int i = 0; i < n; i++)
            {
                Entity pEnt = pEL[i];
                if (pEnt.IsValid())
                {
                    ConvertEntity( ref DB, ref pEnt, blockRecordId);
                }
            }
        }


        ///**************************************************************
        ///  SaveDWG
        ///
        ///
        private static bool SaveDWGCore(ref DBase DB, string fileName)
        {
            bool bOk = false;

            // The output format follows the extension, case-insensitively: ".DWG" saves as DWG,
            // ".dxb" as DXB, and any other or missing extension falls back to DXF.
            SaveType saveType = SaveType.Dxf14; // DXF
            string szExt = Path.GetExtension(fileName);
            szExt = szExt.ToLower();

            if (szExt == ".dwg")
            {
                saveType = SaveType.Dwg14;
            }
            else if (szExt == ".dxf")
            {
                saveType = SaveType.Dxf14;
            }
            else if (szExt == ".dxb")
            {
                saveType = SaveType.Dxb14;
            }

            // Every output file is written at this one fixed DWG version, whatever the format
            // chosen.
            DwgVersion dv = DwgVersion.AC1015;

            // The Teigha Services object is created outside the try. Exceptions from its
            // constructor, or from the extension handling above (e.g. a null fileName), escape to
            // SaveDWG instead of being swallowed here.
            using (Services services = new Services())
            {
                try
                {
                    using (Database db = new Database())
                    {
                        // Summary info is written once, before any content is added.
                        DatabaseSummaryInfoBuilder sinfoBldr = new DatabaseSummaryInfoBuilder(db.SummaryInfo);
                        sinfoBldr.Title = "Cameo";
                        sinfoBldr.Author = "Cameo";
                        sinfoBldr.Comments = "File Created by Northwind Labs";
                        db.SummaryInfo = sinfoBldr.ToDatabaseSummaryInfo();

                        // Made the working database so that entities created during conversion are
                        // set up against this database.
                        HostApplicationServices.WorkingDatabase = db;

                        using (BlockTable bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))
                        {
                            // A second, write-mode open of the same block table is used to add
                            // block records; it is disposed before model space is looked up
                            // through the read-mode table.
                            BlockTable pBT = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForWrite);

                            SymDefs pSymDefs;
                            DB.GetSymDefs(out pSymDefs);

                            int n = pSymDefs.Count;

                            // Each symbol definition becomes a block table record named after it,
                            // with the definition's base point as origin; a definition whose
                            // entity list cannot be fetched is skipped.
                            for (int i = 0; i < n; i++)
                            {
                                Point2D dp = new Point2D(pSymDefs.GetBasePoint(i));
                                string symName;
                                pSymDefs.GetDefName(i, out symName);

                                EntList EList = null;
                                // for each symdef -> addblock
                                if (DB.GetSymEntList(out EList, symName))
                                {

                                    Teigha.DatabaseServices.BlockTableRecord blockTblRec = new Teigha.DatabaseServices.BlockTableRecord();

                                    blockTblRec.Origin = DWGPoint(dp);

                                    blockTblRec.Name = symName;

                                    // The block is added to the table before its entities are
                                    // converted into it, because ConvertEntity needs a
                                    // database-resident block record id.
                                    ObjectId blkIdResult = pBT.Add(blockTblRec);
                                    // add all entities to the result
                                    ConvertEntList(ref DB, ref EList, blkIdResult);
                                }
                            }
                            pBT.Dispose();

                            // Model space is converted only after all block definitions exist, so
                            // top-level inserts can find their blocks.
                            ObjectId model = bt[BlockTableRecord.ModelSpace];

                            // add all the entities to the model space
                            EntList EL = DB.m_EntList;
                            ConvertEntList( ref DB, ref EL,  model);
                        }

                        // do this last; bOk is set only once SaveAs has written the file
                        db.SaveAs(fileName, saveType, dv, true, 16);
                        bOk = true;
                    }
                }
                catch
                {
                    // eat the error
                }
            }
            // True only when SaveAs returned; any exception raised inside the try leaves it false
            // with no message.
            return bOk;
        }

        /// <summary>
        /// Public entry point; any exception escaping SaveDWGCore is shown to the user in a message
        /// box and reported as false.
        /// </summary>
        public static bool SaveDWG(ref DBase DB, string fileName)
        {
            bool bOk = false;

            try
            {
                bOk = SaveDWGCore(ref DB, fileName);
            }
            catch (System.Exception Ex)
            {
                MessageBox.Show(Ex.Message);
                bOk = false;
            }

            return bOk;
        }
    }
}
