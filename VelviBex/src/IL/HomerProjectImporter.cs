/*
 * Upgrades and repairs an imported project DTO in place so that it matches the element library of
 * the running assembly. ImportProject drives a fixed sequence of steps. It records vector elements
 * whose file is missing from the library or that a 2.2 upgrade drops, and reads the header version
 * to choose which upgrades apply. It then shifts elements attached to mobile display panels and
 * rewires connections that touch dropped elements onto newly created NOP elements. After that it
 * deletes the dropped elements, their children, their panel slots, stale memory cells, invalid
 * connections and invalid memory-cell references. Instance fields carry state between the steps:
 * the upgrade flags, the panel offset list, the removed-element list and the two highest-id
 * counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.Model.ObjectIdGenerators;
using WELLERO.Model;
using WELLERO.VectorSubElements;
using System.Collections;

namespace VelviBex.IL
{
    public class HomerProjectImporter
    {
        /// <summary>
        /// Set by ImportProject from the header and read by ConvertTo: this flag for 2.0–2.1
        /// projects, the next for 2.2–2.3, and reconfigPanels for versions up to 2.3.11.
        /// </summary>
        bool isProjectToBeConvertedTo22 ;
        bool isProjectToBeConvertedTo23;
        bool reconfigPanels;
        /// <summary>
        /// Each tuple is (object id, X shift, Y shift) for one display slot. ConvertTo adds the
        /// shift of every tuple whose id matches an element, so an element attached to two displays
        /// gets both shifts summed.
        /// </summary>
        List<System.Tuple<int, short, short>> tupleList = new List<System.Tuple<int, short, short>>();

        public void ImportProject(HomerProjectDTO projectDTO)
        {   // NOTE: This method contains one huge order dependency, to wit: since we are removing 
            // data from DTOs, be careful if you rearrange the order in which things happen.
            FindInvalidVectorElements(projectDTO);
            // The version checks read the header as it was loaded, so they must stay ahead of the
            // version stamp at the end; after that stamp every project would look current.
            isProjectToBeConvertedTo22 = IsConvertTo22(projectDTO);
            isProjectToBeConvertedTo23 = IsConvertTo23(projectDTO);
            // Shift tuples are built here from the display grids and applied to element positions
            // inside ConvertTo, so this must run before it.
            reconfigPanels = arePanelsToBeReconfigured(projectDTO);
            if (reconfigPanels)
            { preparePanelsForReconfiguration(projectDTO); }

            ConvertTo(projectDTO);

            // Must run before RemoveInvalidVectorElements: it looks up connection targets in
            // RomElementDTOs, and the dropped elements must still be there to be found and
            // replaced by NOPs.
            RemoveConnectionsToInvalidVectorElements(projectDTO);
            RemoveInvalidVectorElements(projectDTO);
            // Only needs the removed-id list, so it still works after the dropped elements
            // themselves are gone.
            RemoveSpecialVEConnectedToInvalidVectorElements(projectDTO);
            RemovedIdsOfInvalidVectorElementsFromMobileDisplays(projectDTO);
            RemoveNonExistentMemCells(projectDTO);
            // Looks up each stored cell in the library ROM cells and relies on
            // RemoveNonExistentMemCells having pruned cells without a match.
            ClearRomCellsThatAreAttachedToInputVSEs(projectDTO);
            RemoveConnectionsToInvalidVSEs(projectDTO);
            RemoveMemCellInVEPropertiesThatPointToInvalidMemCell(projectDTO);
            UpdateObjectIdsOfNoRomObjects(projectDTO);

            // Convert.ToByte throws OverflowException if a version part of the running assembly
            // exceeds 255.
            projectDTO.HeaderDTO.VersionMajor = Convert.ToByte(Assembly.GetExecutingAssembly().GetName().Version.Major);
            projectDTO.HeaderDTO.VersionMinor = Convert.ToByte(Assembly.GetExecutingAssembly().GetName().Version.Minor);
            projectDTO.HeaderDTO.VersionBuild = Convert.ToByte(Assembly.GetExecutingAssembly().GetName().Version.Build);
        }

        /// <summary>
        /// True only for 2.0 and 2.1. For example, 2.1 gives true, while 2.2, 1.9 and 3.0 give
        /// false.
        /// </summary>
        bool IsConvertTo22(HomerProjectDTO projectDTO)
        {
            if (projectDTO.HeaderDTO.VersionMajor == 2)
            {
                return projectDTO.HeaderDTO.VersionMinor < 2;
            }
            return false;
        }

        /// <summary>
        /// Matches four fixed (class, protocol) pairs. FindInvalidVectorElements drops a matched
        /// element only when IsConvertTo22 is also true.
        /// </summary>
        bool IsElementToBeRemovedByConverterTo22(HomerRomElementDTOBase element)
        {
            //statistics
            if (element.StandardRomObjectPropertiesDTO.Class == 989 && element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.BACnet)
            { return true; }
            //VS2006
            if (element.StandardRomObjectPropertiesDTO.Class == 701 && element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.BACnet)
            { return true; }
            //Changed VisualSensor to XVisualSensor
            if (element.StandardRomObjectPropertiesDTO.Class == 512 && element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.BACnet)
            { return true; }
            //and MBus_VS
            if (element.StandardRomObjectPropertiesDTO.Class == 752 && element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.Modbus)
            { return true; }

            return false;
        }

        /// <summary>
        /// Applies the same two fixes as the 2.2 branch of ConvertTo to every vector element,
        /// without checking the version.
        /// </summary>
        void ConvertTo22(HomerProjectDTO projectDTO)
        {
            foreach (var theElement in projectDTO.RomElementDTOs.Values)
            {
                if (theElement is HomerVectorElementDTO)
                {
                    var element = (HomerVectorElementDTO)theElement;
                    if (element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.Modbus
                        && element.StandardRomObjectPropertiesDTO.Class == 10 && element.StandardRomObjectPropertiesDTO.Preset == 0)
                    { element.StandardRomObjectPropertiesDTO.Preset = 1; }
                    if (element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.Snvt
                        && element.StandardRomObjectPropertiesDTO.Class == 555)
                    {
                        try
                        {
                            var cell = element.MemCells.Where(a => a.CellName == "ForecastDays").First();
                            double newValue = Convert.ToDouble(cell.CellValue) - 1;
                            cell.CellValue = newValue.ToString("F1");
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true from 2.0 up to and including 2.3.11, and false otherwise: 2.1.40 and 2.3.11
        /// give true, 2.3.12, 2.4.0 and 3.0.0 give false.
        /// </summary>
        bool arePanelsToBeReconfigured(HomerProjectDTO projectDTO)
        {
            if (projectDTO.HeaderDTO.VersionMajor == 2)
            {
                if (projectDTO.HeaderDTO.VersionMinor <= 3)
                {
                    if (projectDTO.HeaderDTO.VersionMinor == 3)
                        {
                        if (projectDTO.HeaderDTO.VersionBuild > 11)
                        { return false; }
                        else
                            { return true; }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for 2.2 and 2.3 only: 2.1 fails the first minor test and 2.4 fails the last. Its
        /// range does not overlap IsConvertTo22, so a 2.0 or 2.1 project gets only the 2.2 fixes in
        /// ConvertTo and not the 2.3 rename.
        /// </summary>
        bool IsConvertTo23(HomerProjectDTO projectDTO)
        {
            if (projectDTO.HeaderDTO.VersionMajor == 2)
            {
                if (projectDTO.HeaderDTO.VersionMinor >= 2)
                {
                    if (projectDTO.HeaderDTO.VersionMajor == 2)
                    {
                        return projectDTO.HeaderDTO.VersionMinor <= 3;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a slot index on a display grid, numbered row by row, into the shift for the icon
        /// in that slot: 50 units to the right per column and 50 down per row.
        /// </summary>
        public class TouchIconsMover
        {
            public TouchIconsMover(short maxrow, short maxcolumn)
            {
                rowAmount = maxrow;
                columnAmount = maxcolumn;
            }
            short rowAmount;
            short columnAmount;
            short iconYMobileDisplayIndex;
            short iconXMobileDisplayIndex;
            /// <summary>
            /// Shift per grid step, applied to both axes.
            /// </summary>
            short resizedGapMobilePixelsAmount = 50;

            /// <summary>
            /// Writes the two index fields and then reads them back, so the two helper calls must
            /// stay in this order. Example: position 7 on a 3-column grid is row 2, column 1,
            /// giving (objectId, 50, 100).
            /// </summary>
            public Tuple<int, short, short> preparePositionInformationForObjectID(short Position, int objectId)
            {
                getObjectIDMobileDisplayCoordinates(Position);
                Tuple<short, short> tuple = amountOfPixelsWhichIconShouldBeMoved();
                return new Tuple<int, short, short>(objectId, tuple.Item1, tuple.Item2);
            }

            void getObjectIDMobileDisplayCoordinates(short iconPosition)
            {
                // Integer division and remainder give row and column. A zero column count makes
                // this throw DivideByZeroException.
                iconYMobileDisplayIndex = Convert.ToInt16((iconPosition / columnAmount));
                iconXMobileDisplayIndex = Convert.ToInt16((iconPosition % columnAmount));
            }

            Tuple<short, short> amountOfPixelsWhichIconShouldBeMoved()
            {
                // Convert.ToInt16 throws OverflowException once a shift exceeds 32767, that is,
                // for an index above 655.
                short iconXChangeAmount = Convert.ToInt16(iconXMobileDisplayIndex * resizedGapMobilePixelsAmount);
                short iconYChangeAmount = Convert.ToInt16(iconYMobileDisplayIndex * resizedGapMobilePixelsAmount);
                return new Tuple<short, short>(iconXChangeAmount, iconYChangeAmount);
            }

        }

        /// <summary>
        /// For every mobile display, keys of AttachedVeObjectIds are slot positions and values are
        /// element ids. Each pair becomes a shift tuple in tupleList, which ConvertTo applies
        /// later.
        /// </summary>
        void preparePanelsForReconfiguration(HomerProjectDTO projectDTO)
        {
            foreach (var objectDTO in projectDTO.RomElementDTOs.Values)
            {
                if (objectDTO is HomerMobileDisplayDTO)
                {
                    var element = (HomerMobileDisplayDTO)objectDTO;
                    // Convert.ToInt16 throws if RowCount or ColumnCount is outside the short
                    // range.
                    TouchIconsMover _touchIconsMover = new TouchIconsMover(Convert.ToInt16(element.RowCount), Convert.ToInt16(element.ColumnCount));
                    foreach (var att in element.AttachedVeObjectIds)
                    {
                        Tuple<int,short,short> tupleobject = _touchIconsMover.preparePositionInformationForObjectID(Convert.ToInt16(att.Key), att.Value);
                        tupleList.Add(tupleobject);
                    }
                }
            }
        }

        /// <summary>
        /// Single pass over vector elements that applies whichever upgrades ImportProject enabled.
        /// The three blocks are independent, so one element can receive several of them.
        /// </summary>
        void ConvertTo(HomerProjectDTO projectDTO)
        {
            foreach (var theElement in projectDTO.RomElementDTOs.Values)
            {
                if (theElement is HomerVectorElementDTO)
                {
                    var element = (HomerVectorElementDTO)theElement;
                    //22 conversions
                    if (isProjectToBeConvertedTo22)
                    {
                        // Modbus class 10 elements at preset 0 are moved to preset 1.
                        if (element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.Modbus
                            && element.StandardRomObjectPropertiesDTO.Class == 10 && element.StandardRomObjectPropertiesDTO.Preset == 0)
                        { element.StandardRomObjectPropertiesDTO.Preset = 1; }
                        if (element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.Snvt
                            && element.StandardRomObjectPropertiesDTO.Class == 555)
                        {
                            try
                            {
                                // A missing cell or a value that cannot be parsed is ignored by
                                // the empty catch. Otherwise "5" becomes "4.0"; both parsing and
                                // formatting use the current culture.
                                var cell = element.MemCells.Where(a => a.CellName == "ForecastDays").First();
                                double newValue = Convert.ToDouble(cell.CellValue) - 1;
                                cell.CellValue = newValue.ToString("F1");
                            }
                            catch (Exception) { }
                        }
                    }
                    if (isProjectToBeConvertedTo23)
                    {
                        if (element.StandardRomObjectPropertiesDTO.Protocol == VEProtocol.BACnet
                            && element.StandardRomObjectPropertiesDTO.Class == 837)
                        {
                            // Only the file name changes. FindInvalidVectorElements skips class
                            // 837 in its library check, so this name is not validated there.
                            element.VEFileName = "samplehold";
                        }
                    }
                    if (reconfigPanels)
                    {
                            // Scans the whole list instead of stopping at the first match, so
                            // shifts from every display holding this element are added.
                            foreach (Tuple<int, short, short> t in tupleList)
                            {
                                if (t.Item1.Equals(element.StandardRomObjectPropertiesDTO.ObjectId))
                                {
                                    element.StandardRomObjectPropertiesDTO.PosX += t.Item2;
                                    element.StandardRomObjectPropertiesDTO.PosY += t.Item3;
                                }
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan by object id over RemovedVectorElements, which FindInvalidVectorElements
        /// must have filled first.
        /// </summary>
        bool IsElementInListToBeRemoved(HomerRomElementDTOBase element)
        {
            foreach (var removedElement in RemovedVectorElements)
            {
                if (element.StandardRomObjectPropertiesDTO.ObjectId == removedElement.ObjectId)
                { return true; }
            }
            return false;
        }

        /*
         * This function gets a NOP instance based on the VectorElement to be removed
         * with a positioning offset and an objectId
         * Offsets are only in the x, y axes
         * */
        HomerVectorElementDTO GetNOP(int objectId, HomerVectorElementDTO element, int offsetX, int offsetY)
        {
            // Built from the library type keyed (804, BACnet) and placed relative to element in
            // steps of 500 units. For example, offsetX -1 and offsetY 2 put it at PosX-500,
            // PosY+1000. It takes element's parent, so it lands in the same container.
            VEInVDProperties nopV = new VEInVDProperties();
            VectorElementsManager.Key k = new VectorElementsManager.Key(804, VEProtocol.BACnet);
            nopV.AttachVEProperties(VectorElementsManager.GetVEPropertiesCloneForTypeNumber(k));
            nopV.VERelativePath = VectorElementsManager.GetResourceDescriptorForTypeNumber(k).Path;
            nopV.TranslateX = element.StandardRomObjectPropertiesDTO.PosX + 500 * offsetX;
            nopV.TranslateY = element.StandardRomObjectPropertiesDTO.PosY + 500 * offsetY;
            nopV.StandardROMObjectProperties.ParentId = element.StandardRomObjectPropertiesDTO.ParentId;
            nopV.StandardROMObjectProperties.ObjectId = objectId;

            // Mapped to a DTO like a loaded element, so callers can add it straight to
            // RomElementDTOs.
            return VectorElementMapper.ToDTO(nopV, null);
        }

        /*
         * This funtion creates a HomerVeDescriptionDisplayDTO instance,
         * based previously held element with a description.
         * */
        HomerVEDescriptionDisplayDTO GetDescription(string text, int objectId, HomerVectorElementDTO element)
        {
            // A class 260 BACnet description at the same position as the given element and
            // parented to it; callers pass the new NOP and an id from the non-VE counter.
            return new HomerVEDescriptionDisplayDTO()
            {
                DescriptionText = text,
                StandardRomObjectPropertiesDTO =
                    {
                        Class = 260,
                        Protocol = VEProtocol.BACnet,
                        PosX = element.StandardRomObjectPropertiesDTO.PosX,
                        PosY = element.StandardRomObjectPropertiesDTO.PosY,
                        ParentId =     element.StandardRomObjectPropertiesDTO.ObjectId,
                        ObjectId = objectId
                    }
            };
        }

        /// <summary>
        /// Highest vector-element id seen. New NOP ids continue from here and are only created
        /// while below 2048.
        /// </summary>
        int lastVEId = 0; //object Id for last VE found
        /// <summary>
        /// Highest non-vector-element id seen, starting at 2049. New description ids continue from
        /// here and are only created while below 4096.
        /// </summary>
        int lastNoVEId = 2049; //object Id for last no VE object found
        /// <summary>
        /// Walks every element once to do three jobs. It raises the two id counters, and it marks
        /// vector elements whose file is unknown or that the 2.2 upgrade drops. It also aligns the
        /// preset, class and protocol of the remaining vector elements with the library.
        /// </summary>
        void FindInvalidVectorElements(HomerProjectDTO projectDTO)
        {
            // Replaced on each call; every later removal step reads this list.
            RemovedVectorElements = new List<RemovedVectorElements>();
            foreach (var theElement in projectDTO.RomElementDTOs.Values)
            {
                // Elements of class 837 are counted toward the VE ID maximum and are never
                // checked for removal.
                if (theElement is HomerVectorElementDTO && theElement.StandardRomObjectPropertiesDTO.Class != 837)
                {
                    if (lastVEId < theElement.StandardRomObjectPropertiesDTO.ObjectId)
                        lastVEId = theElement.StandardRomObjectPropertiesDTO.ObjectId;

                    var element = (HomerVectorElementDTO)theElement;
                    // Flagged when the library has no element for the file name, or when the
                    // project is 2.0/2.1 and the class and protocol match one of the dropped
                    // pairs.
                    if (!VectorElementsManager.IsVEWithFileNamePresent(element.VEFileName)
                        || (IsConvertTo22(projectDTO) && IsElementToBeRemovedByConverterTo22(theElement)))
                    {
                        // Class 130 elements are kept and pointed at a fixed file name instead of
                        // being recorded, so they are neither rewired nor removed.
                        if (element.StandardRomObjectPropertiesDTO.Class == 130)
                        {
                            element.VEFileName = "hskdali3t2x2";
                        }
                        else
                            this.RemovedVectorElements.Add(
                                new RemovedVectorElements()
                                {
                                    ElementName = string.IsNullOrEmpty(element.VEFileName) ? HomerProjectImporter_Res.ElementName_Unknow : element.VEFileName,
                                    ObjectId = element.StandardRomObjectPropertiesDTO.ObjectId,
                                    TypeNumber = element.StandardRomObjectPropertiesDTO.Class
                                });
                    }
                    else
                    {
                        // A preset at or beyond the active preset count falls back to 0; for
                        // example, preset 3 with three active presets becomes 0. Class and
                        // protocol are overwritten from the library, so the later lookup by class
                        // in RemoveMemCellInVEPropertiesThatPointToInvalidMemCell finds the same
                        // entry.
                        var ve = VectorElementsManager.GetDirectVEPropertiesReferenceForFileName(element.VEFileName);
                        if (element.StandardRomObjectPropertiesDTO.Preset >= ve.ActivePresets.Count())
                        {
                            element.StandardRomObjectPropertiesDTO.Preset = 0;
                        }
                        element.StandardRomObjectPropertiesDTO.Class = ve.Class;
                        element.StandardRomObjectPropertiesDTO.Protocol = ve.Protocol;
                    }
                }
                else
                {
                    // Class 837 elements still raise lastVEId, so new NOP ids cannot collide with
                    // them.
                    if (theElement is HomerVectorElementDTO)
                    {
                        if (lastVEId < theElement.StandardRomObjectPropertiesDTO.ObjectId)
                            lastVEId = theElement.StandardRomObjectPropertiesDTO.ObjectId;
                    }
                    else if (lastNoVEId < theElement.StandardRomObjectPropertiesDTO.ObjectId)
                        lastNoVEId = theElement.StandardRomObjectPropertiesDTO.ObjectId;
                }
            }
        }

        /// <summary>
        /// Readable after ImportProject. Each entry holds the file name (a resource text when the
        /// name is empty), the object id and the class of a dropped element.
        /// </summary>
        public List<RemovedVectorElements> RemovedVectorElements { get; private set; }

        void RemoveInvalidVectorElements(HomerProjectDTO projectDTO)
        {
            // Dictionary.Remove returns false and does nothing for an id that is already absent.
            foreach (var veToRemove in this.RemovedVectorElements)
            { projectDTO.RomElementDTOs.Remove(veToRemove.ObjectId); }
        }

        /// <summary>
        /// Keeps links to dropped elements alive through new NOP elements, each with a description.
        /// If the owning element is dropped, an input NOP takes over the connection. If only the
        /// target is dropped, the connection is redirected to an output NOP. Connections between
        /// two dropped elements are deleted.
        /// </summary>
        void RemoveConnectionsToInvalidVectorElements(HomerProjectDTO projectDTO)
        {
            List<HomerRomElementDTOBase> newNOPs = new List<HomerRomElementDTOBase>();
            // Per dropped target id, the offset of the last output NOP placed beside it: 0 first,
            // then 1, 2 and so on. This stacks NOPs for the same target 500 units apart
            // vertically.
            Dictionary<int, int> freeNOPs = new Dictionary<int, int>();
            foreach (var theElement in projectDTO.RomElementDTOs.Values)
            {
                if (theElement is HomerVectorElementDTO)
                {
                    // An exception, such as a target id missing from the dictionary or a target
                    // that is not a vector element, ends work on this element's remaining
                    // connections. Changes already made stay, and the catch discards the
                    // exception.
                    try
                    {
                        HomerVectorElementDTO element = (HomerVectorElementDTO)theElement;
                        // Backward loop, so RemoveAt does not shift connections not yet visited.
                        for (int i = element.Connections.Count - 1; i >= 0; i--)
                        {
                            HomerVectorElementDTO targetElement = (HomerVectorElementDTO)projectDTO.RomElementDTOs[element.Connections[i].TargetObjectId];
                            if (IsElementInListToBeRemoved(theElement))
                            {
                                if (IsElementInListToBeRemoved(targetElement))
                                {
                                    element.Connections.RemoveAt(i);
                                    continue;
                                }
                                ConnectionDTO connection = element.Connections[i];
                                //create an input NOP
                                lastVEId++;
                                // lastVEId is advanced even if this check fails, and ++lastNoVEId
                                // runs only while lastVEId is below 2048. Once either limit is
                                // reached, the connection is left unchanged.
                                if (lastVEId < 2048 && ++lastNoVEId < 4096)
                                {
                                    // The input NOP goes one step left of the dropped element and
                                    // i steps down, so each connection index gets its own row.
                                    HomerVectorElementDTO NOP = GetNOP(lastVEId, element, -1, i);
                                    String nopDescription = String.Format(HomerProjectImporter_Res.PreviousInOutDescription, HomerProjectImporter_Res.Input, connection.SourceCellName, element.VEFileName, element.StandardRomObjectPropertiesDTO.Class);
                                    HomerVEDescriptionDisplayDTO nopDescriptionDTO = GetDescription(nopDescription, lastNoVEId, NOP);

                                    // The connection moves to the NOP with its source cell renamed
                                    // "Input"; its target is unchanged. It leaves the element
                                    // because the element is deleted later.
                                    connection.SourceCellName = "Input";
                                    NOP.Connections.Add(connection);
                                    // Description and NOP carry ids from separate counters, so
                                    // their keys differ.
                                    newNOPs.Add(nopDescriptionDTO);
                                    newNOPs.Add(NOP);

                                    element.Connections.RemoveAt(i);
                                }
                            }
                            else if (IsElementInListToBeRemoved(targetElement))
                            {
                                ConnectionDTO connection = element.Connections[i];
                                //create an output NOP
                                lastVEId++;
                                if (lastVEId < 2048 && ++lastNoVEId < 4096)
                                {
                                    int offset = 0;
                                    // TryGetValue sets offset to 0 when the target is new, so the
                                    // first output NOP sits at row 0 and each later one a row
                                    // further down.
                                    if (freeNOPs.TryGetValue(targetElement.StandardRomObjectPropertiesDTO.ObjectId, out offset))
                                    {
                                        freeNOPs[targetElement.StandardRomObjectPropertiesDTO.ObjectId] = ++offset;
                                    }
                                    else
                                    {
                                        freeNOPs.Add(targetElement.StandardRomObjectPropertiesDTO.ObjectId, 0);
                                    }
                                    // The output NOP sits one step right of the dropped target.
                                    HomerVectorElementDTO NOP = GetNOP(lastVEId, targetElement, 1, offset);
                                    String nopDescription = String.Format(HomerProjectImporter_Res.PreviousInOutDescription, HomerProjectImporter_Res.Output, connection.TargetCellName, targetElement.VEFileName, targetElement.StandardRomObjectPropertiesDTO.Class);
                                    HomerVEDescriptionDisplayDTO nopDescriptionDTO = GetDescription(nopDescription, lastNoVEId, NOP);

                                    newNOPs.Add(nopDescriptionDTO);
                                    newNOPs.Add(NOP);

                                    // The connection now ends at the NOP's "Output" cell; its
                                    // source stays on the surviving element.
                                    connection.TargetObjectId = NOP.StandardRomObjectPropertiesDTO.ObjectId;
                                    connection.TargetCellName = "Output";
                                }
                            }
                        }
                    }
                    catch (Exception e) { e.ToString(); }
                }
            }
            // Added after the loop because a Dictionary cannot change while it is being
            // enumerated. Add throws if an id already exists.
            foreach (var nop in newNOPs)
            {
                projectDTO.RomElementDTOs.Add(nop.StandardRomObjectPropertiesDTO.ObjectId, nop);
            }
        }

        /// <summary>
        /// Removes every element whose ParentId is a dropped id. Descriptions created for NOPs have
        /// a NOP as parent, so they survive. Exceptions are rethrown and abort ImportProject.
        /// </summary>
        void RemoveSpecialVEConnectedToInvalidVectorElements(HomerProjectDTO projectDTO)
        {
            try
            {
                var idsToRemove = new List<int>();
                foreach (var veToRemove in this.RemovedVectorElements)
                {
                    foreach (var theElement in projectDTO.RomElementDTOs.Values)
                    {
                        // if parent is about to be removed
                        if (theElement.StandardRomObjectPropertiesDTO.ParentId.Equals(veToRemove.ObjectId))
                        { idsToRemove.Add(theElement.StandardRomObjectPropertiesDTO.ObjectId); }
                    }
                }

                // Removal is deferred until enumeration ends; duplicate ids in the list are
                // harmless because Remove ignores missing keys.
                foreach (var idToRemove in idsToRemove)
                {
                    projectDTO.RomElementDTOs.Remove(idToRemove);
                }
            }
            catch (Exception e)
            { e.ToString(); throw; }
        }

        void RemoveSpecialVEConnectedToInvalidVectorElementsOLD(HomerProjectDTO projectDTO)
        {
            var idsToRemove = new List<int>();
            foreach (var veToRemove in this.RemovedVectorElements)
            {
                foreach (var theElement in projectDTO.RomElementDTOs.Values)
                {
                    if (theElement is HomerSpecialVEPropertiesDTO)
                    {
                        var element = (HomerMemCellInVEPropertiesDTO)theElement;
                        // if parent is about to be removed
                        if (element.StandardRomObjectPropertiesDTO.ParentId.Equals(veToRemove.ObjectId))
                        { idsToRemove.Add(element.StandardRomObjectPropertiesDTO.ObjectId); }
                    }
                    if (theElement is HomerUserSettingsDisplayDTO)
                    {
                        var element = (HomerUserSettingsDisplayDTO)theElement;
                        // if parent is about to be removed
                        if (element.StandardRomObjectPropertiesDTO.ParentId.Equals(veToRemove.ObjectId))
                        { idsToRemove.Add(element.StandardRomObjectPropertiesDTO.ObjectId); }
                    }
                    if (theElement is HomerVEDescriptionDisplayDTO)
                    {
                        var element = (HomerVEDescriptionDisplayDTO)theElement;
                        // if parent is about to be removed
                        if (element.StandardRomObjectPropertiesDTO.ParentId.Equals(veToRemove.ObjectId))
                        { idsToRemove.Add(element.StandardRomObjectPropertiesDTO.ObjectId); }
                    }
                }
            }

            foreach (var idToRemove in idsToRemove)
            {
                projectDTO.RomElementDTOs.Remove(idToRemove);
            }
        }

        /// <summary>
        /// For each dropped id, clears every slot in every mobile display that still points to it.
        /// </summary>
        void RemovedIdsOfInvalidVectorElementsFromMobileDisplays(HomerProjectDTO projectDto)
        {
            foreach (var elementToRemove in RemovedVectorElements)
            {
                foreach (var theElement in projectDto.RomElementDTOs.Values)
                {
                    if (theElement is HomerMobileDisplayDTO)
                    {
                        var element = (HomerMobileDisplayDTO)theElement;

                        // Keys are copied to a list, so entries can be removed from the dictionary
                        // inside the loop.
                        var keyList = element.AttachedVeObjectIds.Keys.ToList();
                        for (int index = keyList.Count - 1; index >= 0; index--)
                        {
                            var key = keyList[index];
                            if (element.AttachedVeObjectIds[key].Equals(elementToRemove.ObjectId))
                            {
                                element.AttachedVeObjectIds.Remove(key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops stored memory cells whose name matches no ROM cell of the library element found by
        /// the file name.
        /// </summary>
        void RemoveNonExistentMemCells(HomerProjectDTO projectDto)
        {
            foreach (var romElementDto in projectDto.RomElementDTOs.Values)
            {
                if (romElementDto is HomerVectorElementDTO)
                {
                    HomerVectorElementDTO homerVe = (HomerVectorElementDTO)romElementDto;
                    var realVe = VectorElementsManager.GetDirectVEPropertiesReferenceForFileName(homerVe.VEFileName);

                    for (int index = homerVe.MemCells.Count - 1; index >= 0; index--)
                    {   
                        // MemCellExists compares against Name.DefaultPhrase; the backward loop
                        // keeps RemoveAt from skipping entries.
                        if (!MemCellExists(realVe.ROMCells, homerVe.MemCells[index].CellName))
                        { homerVe.MemCells.RemoveAt(index); }
                    }
                }
            }
        }

        /// <summary>
        /// Resets to "0" the value of each stored cell whose library ROM cell is bound to an Input
        /// vector sub-element.
        /// </summary>
        void ClearRomCellsThatAreAttachedToInputVSEs(HomerProjectDTO dto)
        {
            foreach (var theElement in dto.RomElementDTOs.Values)
            {
                if (theElement is HomerVectorElementDTO)
                {
                    var ve = (HomerVectorElementDTO)theElement;
                    var realVe = VectorElementsManager.GetDirectVEPropertiesReferenceForFileName(ve.VEFileName);
                    foreach (var memCell in ve.MemCells)
                    {
                        var realMemCell = realVe.GetROMCell(memCell.CellName);
                        var quest = from vse in realVe.VectorSubElements
                                    where vse.Type == VectorSubElementType.Input
                                       && vse.MemCellId.HasValue && vse.MemCellId.Value == realMemCell.Id
                                    select vse;
                        if (quest.Count() > 0)
                        {
                            memCell.CellValue = "0";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a connection only if three conditions hold. Its source cell must be a ROM cell of
        /// the source library element, and its target cell a RAM cell of the target library
        /// element. The source must also have exactly one visible Input sub-element on that cell
        /// for its preset, and the target exactly one visible Output sub-element for its own
        /// preset. Exceptions are rethrown.
        /// </summary>
        void RemoveConnectionsToInvalidVSEs(HomerProjectDTO dto)
        {
            try
            {
                foreach (var theElement in dto.RomElementDTOs.Values)
                {
                    if (theElement is HomerVectorElementDTO)
                    {
                        var element = (HomerVectorElementDTO)theElement;
                        var sourceVE = VectorElementsManager.GetDirectVEPropertiesReferenceForFileName(element.VEFileName);
                        for (int i = element.Connections.Count - 1; i >= 0; i--)
                        {
                            // The indexer throws KeyNotFoundException for a missing target and the
                            // cast throws for a non-vector target; both propagate to the
                            // rethrowing catch.
                            var targetElement = (HomerVectorElementDTO)dto.RomElementDTOs[element.Connections[i].TargetObjectId];
                            var targetVE = VectorElementsManager.GetDirectVEPropertiesReferenceForFileName(targetElement.VEFileName);
                            string sourceCellName = element.Connections[i].SourceCellName;
                            string targetCellName = element.Connections[i].TargetCellName;
                            // Existence is checked first, so the Get calls below only see names
                            // that exist.
                            if (!MemCellExists(sourceVE.ROMCells, sourceCellName) || !MemCellExists(targetVE.RAMCells, targetCellName))
                            {
                                element.Connections.RemoveAt(i);
                            }
                            else 
                            {
                                var sourceMemCell = sourceVE.GetROMCell(sourceCellName);
                                var targetMemCell = targetVE.GetRAMCell(targetCellName);
                                if (!HasExactlyOneMatchingVSE(sourceVE, VectorSubElementType.Input, sourceMemCell.Id, element.StandardRomObjectPropertiesDTO.Preset)
                                    || !HasExactlyOneMatchingVSE(targetVE, VectorSubElementType.Output, targetMemCell.Id, targetElement.StandardRomObjectPropertiesDTO.Preset))
                                {
                                    element.Connections.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) { e.ToString(); throw; }
        }

        /// <summary>
        /// True when exactly one cell has the name, compared with case-sensitive string.Equals.
        /// SingleOrDefault throws InvalidOperationException if two cells share the name.
        /// </summary>
        bool MemCellExists(IEnumerable<MEMCellData> memCells, string cellName)
        {
            var quest = memCells.Where(b => b.Name.DefaultPhrase.Equals(cellName))
                                .SingleOrDefault();
            return (quest != null);
        }

        /// <summary>
        /// Counts sub-elements of the given type bound to the cell that the preset reports as
        /// visible. Zero or several give false; for example, two visible Input sub-elements on the
        /// cell give false. Presets is indexed by preset number.
        /// </summary>
        bool HasExactlyOneMatchingVSE(VEProperties ve, VectorSubElementType vseType, int memCellId, int preset)
        {
            List<VSEInVEProperties> vses = new List<VSEInVEProperties>();
            foreach (var vse in ve.VectorSubElements)
            {
                if (vse.Type == vseType && vse.MemCellId != null && vse.MemCellId.Value.Equals(memCellId))
                {
                    var p = ve.Presets[preset];
                    if (p.GetChangeFor(vse.Name).IsVisible)
                    { vses.Add(vse); }
                }
            }
            return (vses.Count == 1);
        }

        /// <summary>
        /// Removes memory-cell property elements whose MemCellName is not a displayable RAM cell of
        /// their parent's library element. The parent's library element is found by class and
        /// protocol.
        /// </summary>
        void RemoveMemCellInVEPropertiesThatPointToInvalidMemCell(HomerProjectDTO projectDTO)
        {
            List<int> idsToRemove = new List<int>();
            foreach (var theElement in projectDTO.RomElementDTOs.Values)
            {
                if (theElement is HomerMemCellInVEPropertiesDTO)
                {
                    var element = (HomerMemCellInVEPropertiesDTO)theElement;
                    // Throws if the parent id is not in the dictionary or the parent is not a
                    // vector element; nothing catches it here.
                    var parent = (HomerVectorElementDTO)projectDTO.RomElementDTOs[element.StandardRomObjectPropertiesDTO.ParentId];
                    var parentVE = VectorElementsManager.GetDirectVEPropertiesReferenceForTypeNumber(
                        new VectorElementsManager.Key(parent.StandardRomObjectPropertiesDTO.Class, parent.StandardRomObjectPropertiesDTO.Protocol));
                    string memCellName = element.MemCellName;
                    bool isValidMemCell = false;
                    foreach (var ramCell in parentVE.RAMCells)
                    {
                        if (ramCell.Name.DefaultPhrase.Equals(memCellName) && ramCell.IsDisplayable)
                        { isValidMemCell = true; break; }
                    }
                    if (!isValidMemCell)
                        idsToRemove.Add(element.StandardRomObjectPropertiesDTO.ObjectId);
                }
            }

            foreach (var idToRemove in idsToRemove)
            {
                projectDTO.RomElementDTOs.Remove(idToRemove);
            }
        }

        /// <summary>
        /// For elements that cannot be written to ROM, replaces an object id outside the
        /// generator's available pool with the next id the generator hands out.
        /// </summary>
        void UpdateObjectIdsOfNoRomObjects(HomerProjectDTO dto)
        {
            NoRomObjectIdGenerator noRomObjGen = new NoRomObjectIdGenerator();
            foreach (var element in dto.RomElementDTOs.Values)
            {
                if (!CorrelationsManager.IsWritableToRomObject(element))
                {
                    if (!noRomObjGen.AvailableIdsPool.Contains(element.StandardRomObjectPropertiesDTO.ObjectId))
                    { // this means that the project has an invalid noRom element.
                        element.StandardRomObjectPropertiesDTO.ObjectId = noRomObjGen.GiveNextAvailableId();
                    }
                }
            }
        }
    }
}
