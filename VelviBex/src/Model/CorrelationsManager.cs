/*
 * Keeps a registry of project objects keyed by numeric object id, together with the links between
 * their memory cells and lists of child ids per parent id, and hands out ids from four separate
 * generators. RegisterAndAssignObjectId picks a generator from the object's kind and writability,
 * draws an id if the object has none, then stores the object. RemoveObjectById and
 * ObjectIdHasChanged keep the three dictionaries consistent when an id disappears or is
 * renumbered. The RAM index table and the RAM vector both lay objects out in ascending id order.
 * ROM output is delegated to a binary serializer that receives this manager. Clear empties all
 * three dictionaries and resets every generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELLERO.Model;
using VelviBex.Model.ObjectIdGenerators;
using VelviBex.Utils;
using System.Reflection;
using log4net;
using System.Windows;
using VelviBex.ViewModel;
using VelviBex.IL;
using WELLERO.VectorSubElements;
using Utils;
using System.Diagnostics;
using Utils.Localisation;
using WELLERO.Helpers;
using VelviBex.Model.ILMappers;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.Model
{
	public class CorrelationsManager
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog MemVectorsLog = LogManager.GetLogger("MemVectorsLog");

		private HomeDrawing fHomeDrawing;

		/// <summary>
		/// Main registry of every registered object, keyed by its ObjectId. RegisterObject rejects
		/// both a reused key and the same object under a second key, so each object appears at most
		/// once.
		/// </summary>
		private readonly Dictionary<int, IRomObject> fIdsToReferences = new Dictionary<int, IRomObject> ();																// objectId -> ref
		/// <summary>
		/// Each link is stored twice: the forward copy under the source id and a reversed copy,
		/// with the same connection id, under the target id. Both copies must be updated or removed
		/// together.
		/// </summary>
		private readonly Dictionary<int, ConnectionDescriptor> fConnections = new Dictionary<int, ConnectionDescriptor>();							// from objectId -> connections
		/// <summary>
		/// Child lists are created on demand and may be left empty. The child's ParentId is set
		/// alongside its entry here.
		/// </summary>
		private readonly Dictionary<int, List<int>> fCorrelations = new Dictionary<int, List<int>> ();													// from parentId -> childrenIds

		/// <summary>
		/// Used for writable vector elements that are not RF/RFM, and for every other writable
		/// object.
		/// </summary>
		private readonly IObjectIdGenerator iStandardObjectIdGen = new StandardObjectIdGenerator ();
        
        // --- Generatory id dla elementów nie posiadających typu w Rom-ie----------

        private readonly IObjectIdGenerator iNoRomObjectIdGen = new NoRomObjectIdGenerator();

        // --- Generatory id dla elementów radiowych---'-----------------------------

        private readonly IObjectIdGenerator iRadioObjectIdGen = new RFObjectIdGenerator();
		
		// --- Generatory id dla polaczen miedzy elementami wektora ramowego jako duzych ikon (wirtualnych widocznych) ---------------------

		private readonly IObjectIdGenerator iMemCellsConnectionVisualIdGen = new MemCellsConnectionObjectIdGenerator ();





		/// <summary>
		/// The drawing supplies the RAM header for GenerateRAMVector and the source data for
		/// GenerateProjectIL.
		/// </summary>
		public CorrelationsManager(HomeDrawing homeDrawing)
		{
			HomeDrawing = homeDrawing;
		}




		/// <summary>
		/// Each descriptor is emptied before the dictionary is cleared, so any other holder of a
		/// descriptor sees it emptied too. Generators are reset with no used ids.
		/// </summary>
		public void Clear ()
		{
			IdsToReferences.Clear ();
			foreach (ConnectionDescriptor cd in Connections.Values)
				cd.Clear ();
			Connections.Clear ();
			fCorrelations.Clear ();
			
			iStandardObjectIdGen.Reset ();
            iRadioObjectIdGen.Reset();
            iNoRomObjectIdGen.Reset();
			iMemCellsConnectionVisualIdGen.Reset ();
		}






		private HomeDrawing HomeDrawing
		{
			get
			{
				return this.fHomeDrawing;
			}
			set
			{
				this.fHomeDrawing = value;
			}
		}

		/// <summary>
		/// Returns the live dictionary. Adding entries through it bypasses the duplicate checks in
		/// RegisterObject.
		/// </summary>
		public Dictionary<int, IRomObject> IdsToReferences
		{
			get
			{
				return this.fIdsToReferences;
			}
		}
		
		public Dictionary<int, ConnectionDescriptor> Connections
		{
			get
			{
				return this.fConnections;
			}
		}
		
		public Dictionary<int, List<int>> Correlations
		{
			get
			{
				return this.fCorrelations;
			}
		}
		
		
		/// <summary>
		/// Throws KeyNotFoundException for an unknown id, and InvalidCastException if the object is
		/// not a VEInVDProperties.
		/// </summary>
		public VEInVDProperties GetVeInVdPropertiesWith (int objectId)
		{
			return (VEInVDProperties)IdsToReferences [objectId];
		}
		


        private int GenerateNextId()
        {
            return iStandardObjectIdGen.GiveNextAvailableId();
        }


        private int GenerateNextIdForNoRomObject()
        {
            return iNoRomObjectIdGen.GiveNextAvailableId();
        }

		internal int GenerateNextIdForRadioVE()
		{
			return iRadioObjectIdGen.GiveNextAvailableId ();
		}
		
		/// <summary>
		/// Connection ids come from their own generator, so their values can coincide with object
		/// ids.
		/// </summary>
		private int GenerateNextIdForMemCellsConnection()
		{
			return iMemCellsConnectionVisualIdGen.GiveNextAvailableId ();
		}






		/// <summary>
		/// Reseeds the generators with ids already in use, so later allocations do not collide with
		/// loaded objects. The connection generator is reset with no used ids, so connection ids
		/// start over.
		/// </summary>
		public void ReinitializeGenerators (IEnumerable<int> usedRfmIds, IEnumerable<int> usedStandardIds, IEnumerable<int> usedNoRomIds)
		{
			Log.Debug (CorrelationsManager_Res.Debug_ReinitializingIDGenerators);
			iRadioObjectIdGen.Reset (usedRfmIds);
			iStandardObjectIdGen.Reset (usedStandardIds);
			iMemCellsConnectionVisualIdGen.Reset ();
            iNoRomObjectIdGen.Reset(usedNoRomIds);
        }

		public IObjectIdGenerator GetRFMObjectIdGenerator()
		{
			return iRadioObjectIdGen;
		}

		public IObjectIdGenerator GetStandardObjectIdGenerator()
		{
			return iStandardObjectIdGen;
		}

        public IObjectIdGenerator GetNoRomObjectIdGenerator()
        {
            return iNoRomObjectIdGen;
        }

		public IObjectIdGenerator GetMemCellsConnectionVisualIdGenerator()
		{
			return iMemCellsConnectionVisualIdGen;
		}




		/// <summary>
		/// The id goes back to whichever generator GetGenerator picks for the object now. The
		/// object's kind and writability therefore must not have changed since registration, or the
		/// id lands in another pool.
		/// </summary>
		private void ReturnIdOfRemovedObject (IRomObject removedObject)
		{
			IObjectIdGenerator idGen = this.GetGenerator (removedObject);
		    try
		    {
                idGen.RequestReturnIdToAvailablePool(removedObject.StandardROMObjectProperties.ObjectId);
		    }
		    catch (Exception ex)
		    {
                throw ex;
		    }
		}


		/// <summary>
		/// Decision order: a writable VEInVDProperties must have a type from the standard range, or
		/// an exception is thrown. Among those, an RF-protocol element that is also RFM uses the
		/// radio generator, and any other uses the standard generator. Any non-writable object,
		/// including a non-writable VEInVDProperties, uses the no-ROM generator. Any other writable
		/// object uses the standard generator.
		/// </summary>
		private IObjectIdGenerator GetGenerator (IRomObject obj)
		{
			IObjectIdGenerator result = null;



			if ((obj is VEInVDProperties) && IsWritableToRomObject(obj))
			{
				if (!RomHelper.VEIsFromStandardRange(obj))
                    throw new Exception(CorrelationsManager_Res.Exception_TypeNumberVectorElementuMusiByćZZakresu);

				if ((obj.StandardROMObjectProperties.Protocol == VEProtocol.RF.ToString()) && RomHelper.VEIsRFM(obj))
				{
					result = this.GetRFMObjectIdGenerator();
				}
				else
				{
					result = this.GetStandardObjectIdGenerator();
				}
			}
			else
			{
				if (!IsWritableToRomObject(obj))
					result = this.GetNoRomObjectIdGenerator();
				else
					result = this.GetStandardObjectIdGenerator();
			}

			return result;
		}


		/// <summary>
		/// MobileDisplayProperties is always writable and SpecialVEProperties never is. A
		/// VEInVDProperties defers to the structural category of its VE. Any other object counts as
		/// writable.
		/// </summary>
		public static bool IsWritableToRomObject (IRomObject romObject)
		{
			if (romObject is MobileDisplayProperties)
				return true;
			
			if (romObject is SpecialVEProperties)
                return false;
                              
			if (romObject is WELLERO.Model.VEInVDProperties)
			{
				VEInVDProperties ve = (VEInVDProperties)romObject;
				return IsWritableToRomObject(ve.VE);
			}

			return true;
		}

		/// <summary>
		/// Only the NO_ROM_PROGRAMMABLE_VE category is excluded from ROM.
		/// </summary>
		public static bool IsWritableToRomObject (VEProperties ve)
		{
			return ! ( ve.StructuralCategory == VEStructuralCategory.NO_ROM_PROGRAMMABLE_VE );
		}

	    /// <summary>
	    /// Applies the same rules to serialized data. A vector element DTO is resolved to its
	    /// VEProperties through the class and protocol key, then checked by structural category.
	    /// </summary>
	    public static bool IsWritableToRomObject(HomerRomElementDTOBase elementDto)
	    {
            if (elementDto is HomerSpecialVEPropertiesDTO)
                return false;

            if (elementDto is HomerVectorElementDTO)
            {
                VEProperties ve = VectorElementsManager.GetDirectVEPropertiesReferenceForTypeNumber(new VectorElementsManager.Key(elementDto.StandardRomObjectPropertiesDTO.Class, elementDto.StandardRomObjectPropertiesDTO.Protocol));
                return IsWritableToRomObject(ve);
            }

            return true;
	    }


		/// <summary>
		/// Renumbers an object everywhere: registry key, the key of its own descriptor, SourceId of
		/// its forward links, TargetId of reversed links held by others, and its entry in parents'
		/// child lists. newId must not be registered already, since Dictionary.Add throws on a
		/// duplicate key.
		/// </summary>
		public void ObjectIdHasChanged (int oldId, int newId)
		{
            if (!IdsToReferences.ContainsKey(oldId)) throw new Exception(CorrelationsManager_Res.Exception_ObjectIdHasChanges + oldId + CorrelationsManager_Res.Exception_NotInIdDictionary);

			IRomObject obj = IdsToReferences [oldId];

			IdsToReferences.Remove (oldId);

			IdsToReferences.Add (newId, obj);


			// Zmieniamy sourceId dla wszystkich zwiazanych połączen
			if (Connections.ContainsKey(oldId))
			{
				// The descriptor is moved to the new key, and every link in it has its SourceId
				// rewritten to the new id.
				ConnectionDescriptor cd = Connections[oldId];
				Connections.Remove (oldId);
				Connections.Add (newId, cd);
				foreach (MemCellsConnection mcc in cd.AllConnections)
					mcc.SourceId = newId;
			}
			

			// Zmieniamy targetId dla wszystkich połączen
			foreach (int id in Connections.Keys)
			{
				// Reversed copies stored under other objects point at the renamed object through
				// TargetId. Only link objects change here, not dictionary keys, so enumerating
				// Keys stays valid.
				foreach (MemCellsConnection mcc in Connections[id].AllConnections)
				{
					if (mcc.TargetId == oldId)
						mcc.TargetId = newId;
				}
			}


			
			// Zmieniamy id dzieci w correlacji
			foreach (int parentId in Correlations.Keys)
			{
				// The child id is removed and appended, so it moves to the end of that parent's
				// list.
				if (Correlations[parentId].Contains(oldId))
				{
					Correlations[parentId].Remove(oldId);
					Correlations[parentId].Add(newId);
				}
			}
		}


		/// <summary>
		/// Builds a table indexed by object id, giving each object its starting RAM offset. Offsets
		/// start at 1024 and accumulate in ascending id order. Ids without an object or with
		/// DesiredRAMSize 0 get 0, and ids of 2048 or more are not covered. Example: id 3 of size 4
		/// and id 7 of size 6 give table[3] = 1024 and table[7] = 1028.
		/// </summary>
		public int[] GenerateRAMIndexTable ()
		{
			int[] result = new int[2048];

			int indexIterator = 1024;

		    for (int i = 0; i < 2048; i++)
		    {
                if (fIdsToReferences.ContainsKey(i) && fIdsToReferences[i].DesiredRAMSize > 0 )
                {
                    result[i] = indexIterator;
                    indexIterator += fIdsToReferences[i].DesiredRAMSize;
                }
                else
                {
                    result[i] = 0;
                }
		    }

		    return result;
		}

        /// <summary>
        /// The drawing's header fills cells from index 0 and returns how many it used. Then each
        /// object, in ascending id order, fills from the current position, and the position
        /// advances by the count FillRam returns. Objects with DesiredRAMSize 0 are still asked to
        /// fill.
        /// </summary>
        public MemoryVectorCellDescriptor[] GenerateRAMVector()
        {
            MemoryVectorCellDescriptor[] result = new MemoryVectorCellDescriptor[65536];

            int iter = HomeDrawing.HomeDrawingRamHeader.FillRam(result, 0);

            List<KeyValuePair<int, IRomObject>> references = this.fIdsToReferences.ToList();
            // Dictionary enumeration order is not defined by key, so sorting keeps the layout in
            // the same ascending-id order as GenerateRAMIndexTable.
            references.Sort((a, b) => a.Key.CompareTo(b.Key));

            foreach (IRomObject obj in references.Select(o => o.Value))
            {
                // Each object's RAM size must be even.
                if (obj.DesiredRAMSize % 2 != 0)
                {
                    throw new Exception(CorrelationsManager_Res.Exception_ObjectSavedToMemoryHasToHaceStructure);
                }
                // Checked against the declared size before filling. A block that would end exactly
                // at 65536 is also refused.
                if (iter + obj.DesiredRAMSize >= 65536)
                {
                    throw new MemVectorSizeOverflowException(FlashProgrammingViewModel_Res.UIMessage_RamVectorTooSmallToContaintProject);
                }
                iter += obj.FillRam(result, iter);
            }

            // Do RAM wektora dajemy obiekty w takiej ilości, jaka jest potrzebna.
            int size = 0;
            // Trims the array to one past the last non-null cell; null gaps before it are kept.
            // Example: if the last filled cell is 1033, the result has 1034 cells. If no cell is
            // filled, the result is empty.
            for( int i=result.Length-1;i>=0;i--)
            {
                if ( result[i] != null )
                {
                    size = i +1;
                    break;
                }
            }

            MemoryVectorCellDescriptor[] newResult = new MemoryVectorCellDescriptor[size];
            for (int i = 0; i < size; i++)
            {
                newResult[i] = result[i];
            }

            return newResult;
        }

		/// <summary>
		/// Zwraca ilość bajtów, potrzebnych na zapamiętanie wektora RAM.
		/// </summary>
		public int RamVectorRealSize
		{
			// Finds the highest id with a nonzero start and adds that object's size. In the
			// example from GenerateRAMIndexTable, that is 1028 + 6 = 1034. If no object has RAM,
			// lastObjectId stays 0, and the lookup throws unless id 0 is registered.
			get
            {
                int[] ramIndexTable = GenerateRAMIndexTable();
                int lastObjectId = 0;
                for (int i = ramIndexTable.Length - 1; i >= 0; i--)
                {
                    if (ramIndexTable[i] != 0)
                    {
                        lastObjectId = i;
                        break;
                    }
                }

                return ramIndexTable[lastObjectId] + IdsToReferences[lastObjectId].DesiredRAMSize;
            }
        }
        

		


        /// <summary>
        /// Result of the reverse lookup: the owning element and the memory cell at the given RAM
        /// index.
        /// </summary>
        public class RamCellMapping
        {
            public VEInVDProperties VEInVDProperties { get; set; }
            public MEMCellData MemCellData { get; set; }
        }



        /// <summary>
        /// Reverse of the index table. The scan takes an exact start match, or else the last
        /// nonzero start before the first larger one. This relies on nonzero starts rising with id.
        /// Example: with starts 1024 at id 3 and 1028 at id 7, ramIndex 1030 selects id 7 with
        /// offset 2. A ramIndex below every start leaves objectId at 0.
        /// </summary>
        public RamCellMapping CalcRamCellMapping(int ramIndex, int[] ramIndexTable)
        {
            int objectId = 0;

            for (int i = 0; i < ramIndexTable.Length; i++)
            {
                int val = ramIndexTable[i];

                if (val == ramIndex)
                {
                    objectId = i;
                    break;
                }

                if (val > ramIndex)
                {
                    break;
                }
                
                // Zero entries are skipped because 0 marks ids without RAM.
                if(val!=0)
                    objectId = i;
            }

            int offset = ramIndex - ramIndexTable[objectId];

            Log.Debug("objectId = " + objectId);
            Log.Debug("offset = " + offset);

            // The owning object must be a VEInVDProperties, or the cast throws.
            VEInVDProperties veInVDProperties = (VEInVDProperties)IdsToReferences[objectId];
            WELLERO.Model.MEMCellData memCellData = veInVDProperties.VE.GetRAMCellFromOffsetInBytes(offset);

            if (!memCellData.Name.IsNullOrEmpty())
                Log.Debug(CorrelationsManager_Res.Debug_HitMemCell + memCellData.Name.DefaultPhrase);

            RamCellMapping result = new RamCellMapping
                                    {
                                        VEInVDProperties = veInVDProperties,
                                        MemCellData = memCellData
                                    };

            return result;
        }

        /// <summary>
        /// Zwraca index z wektora RAM dla podanych parametrów
        /// <remarks>Metoda nie sprawdza poprawności parametrów, ale nie (!!) obciąża odpowiedzialnością za ich poprawność.</remarks>
        /// </summary>
        public int CalcRamVectorIndex(VEInVDProperties ve, MEMCellData memCell, int[] ramIndexTable)
        {
            // The inverse of CalcRamCellMapping: the table start for the element plus the cell's
            // byte offset inside it. Example: a start of 1028 and a cell offset of 2 give 1030.
            // The table must come from GenerateRAMIndexTable for the current registry.
            int objectId = ve.ID;
            int offset = ramIndexTable[objectId];

            int memCellId = memCell.Id;
            int memCellOffset = ve.VE.CalcRAMCellOffsetInBytes(memCellId);

            return offset + memCellOffset;
        }

        /// <summary>
		/// Tworzenie listy z VE albo z Connectionami
		/// </summary>
		public HomerProjectDTO GenerateProjectIL()
		{
			// The mapper receives both the drawing and this manager.
			return HomerProjectMapper.HomeDrawingToHomerProjectDTO(HomeDrawing, this);
		}
		
		
		/// <summary>
		/// Wyliczamy wektor ROM'u.
		/// </summary>
        public MemoryVectorCellDescriptor[] GenerateROMVector(HomerProjectDTO projectIL)
		{
			// A new serializer is created on every call and is given this manager.
			HomerProjectBinarySerializer hpbs = new HomerProjectBinarySerializer(this);
			return hpbs.SerializeHomerProject(projectIL);
		}
		
		/// <summary>
		/// Same input as GenerateROMVector, returned as raw bytes instead of cell descriptors.
		/// </summary>
		public byte[] GenerateRomVectorAsBytes(HomerProjectDTO projectIL)
		{
			HomerProjectBinarySerializer hpbs = new HomerProjectBinarySerializer(this);
			return hpbs.SerializeHomerProjectAsByteArray(projectIL);		
		}
		



		/// <summary>
		/// The generator is chosen first, so an out-of-range vector element fails before any id is
		/// drawn. ObjectId 0 means unassigned; a nonzero id is kept as is. When a generator runs
		/// out, the NoFreeIdException is rethrown with the radio-limit message, keeping the
		/// generator name and the original as inner exception.
		/// </summary>
		public void RegisterAndAssignObjectId (IRomObject romObject)
		{
            IObjectIdGenerator idGen = this.GetGenerator(romObject);

			if (romObject.StandardROMObjectProperties.ObjectId == 0)
			{
                try
                {
                    romObject.StandardROMObjectProperties.ObjectId = idGen.GiveNextAvailableId();                    
                }
                catch (NoFreeIdException ex)
                {
                    string mess = CorrelationsManager_Res.NumberOfRadioElementsReachedItsMaximumLimit_Message + CorrelationsManager_Res.ToAddNewRadioElementsSomeOfExistingOnesMustBeRemoved_Message;                    
                    throw new NoFreeIdException(mess, ex){GeneratorName = ex.GeneratorName};
                }
			}
			
			// For radio elements, NodeID mirrors ObjectId, and this also applies to ids that were
			// already assigned.
			if(idGen.Equals(iRadioObjectIdGen))
			{
				// Ustawienie NodeId równego ObjectId
				romObject.StandardROMObjectProperties.NodeID = romObject.StandardROMObjectProperties.ObjectId;
			}

			// Throws if the id or the object is already registered.
			RegisterObject (romObject);
		}


        /// <summary>
        /// Builds a full RAM vector and takes one mask byte per cell. Null cells give 0, and the
        /// length matches the trimmed RAM vector.
        /// </summary>
        public byte[] GenerateRamVectorQuickQueryMask()
        {
            MemoryVectorCellDescriptor[] mvc = GenerateRAMVector();

            byte[] result = new byte[mvc.Length];
            for (int i = 0; i < mvc.Length; i++)
            {
                if (mvc[i] != null)
                {
                    result[i] = mvc[i].MaskValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Throws for an unknown id. The id is returned to its generator first. Any special
        /// elements attached to a vector element are also unregistered, and their ids go to the
        /// no-ROM generator, because they are never writable. Links targeting the id are then
        /// dropped from every descriptor, the object's own descriptor is cleared and removed, and
        /// the id leaves all child lists. Only its own child list is dropped; the children stay
        /// registered with their ParentId unchanged.
        /// </summary>
        internal void RemoveObjectById(int id)
        {
            if (!IdsToReferences.ContainsKey(id)) throw new Exception(CorrelationsManager_Res.Exception_CorrelationsRemoveObjectByIdIdsToReferencesNotSuchId + id);

            IRomObject removedObj = IdsToReferences[id];
			ReturnIdOfRemovedObject (removedObj);

            if (removedObj is VEInVDProperties)
            {
                VEInVDProperties removedVE = removedObj as VEInVDProperties;

                foreach (SpecialVEProperties attachedSVEProps in removedVE.AllAttachedSpecialVEProperties)
                {
                    // ReturnIdOfRemovedObject reads the id from the object itself, so removing the
                    // registry entry first does not affect it.
                    IdsToReferences.Remove(attachedSVEProps.StandardROMObjectProperties.ObjectId);
                    ReturnIdOfRemovedObject(attachedSVEProps);
                }
            }

			IdsToReferences.Remove (id);

			
			// Usuwamy relacje dla tablicy skojarzen
			foreach (int leftId in Connections.Keys)
			{	
				ConnectionDescriptor cd = Connections[leftId];
				List<MemCellsConnection> inputList = cd.InputToOutputConnections;
				List<MemCellsConnection> outputList = cd.OutputToInputConnections;
				
				// Iterating backwards lets RemoveAt run without skipping the element that shifts
				// into the freed slot.
				for (int i = inputList.Count - 1; i >= 0; i--)
				{
					if (inputList[i].TargetId == id)
						inputList.RemoveAt(i);
				}

				for (int i = outputList.Count - 1; i >= 0; i--)
				{
					if (outputList[i].TargetId == id)
						outputList.RemoveAt(i);
				}
			}


			if (Connections.ContainsKey(id))
			{
				Connections[id].Clear ();
				Connections.Remove(id);
			}

			
			foreach (int corId in Correlations.Keys)
			{
				// List.Remove drops only the first occurrence. Lists built by
				// CreateParentChildRelationship hold no duplicates.
				if (Correlations[corId].Contains(id))
					Correlations[corId].Remove(id);
			}
			
			if (Correlations.ContainsKey(id))
				Correlations.Remove(id);


		}
		
		/// <summary>
		/// Usunij połączenie od IN VEId
		/// </summary>
		/// <param name="veId"></param>
		public void RemoveInputConnection (int veId, string vseName)
		{
			// Removes at most one link: the first input link of veId whose SourceVSEName matches.
			// The loop must break after removal, because changing the list inside foreach would
			// throw InvalidOperationException on the next step.
			int inputId = veId;

			List<MemCellsConnection> inputsConnections = this.GetInputConnectionsFor (inputId);
			if (inputsConnections != null)
			{
				foreach (MemCellsConnection mcc in inputsConnections)
				{
					if (mcc.SourceVSEName.Equals (vseName))
					{
						// The reversed copy sits in the target's output list, with TargetId and
						// TargetVSEName pointing back to this input.
						List<MemCellsConnection> remoteOutputConnections = this.GetOutputConnectionsFor(mcc.TargetId);
                        if (remoteOutputConnections != null)
                        {
							for (int i = 0; i < remoteOutputConnections.Count; i++)
                            {
                                if (remoteOutputConnections[i].TargetId == mcc.SourceId &&
                                    remoteOutputConnections[i].TargetVSEName == mcc.SourceVSEName)
                                {
                                    remoteOutputConnections.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                        // The input's own ROM cell value is cleared. The source id must belong to
                        // a registered VEInVDProperties.
                        VEInVDProperties ve = (VEInVDProperties)this.IdsToReferences[mcc.SourceId];
                        MemCellHelper.ClearMemCellValue(ve.VE.GetROMCell(mcc.SourceMemCellId));

						inputsConnections.Remove (mcc);                        

						break;
					}
				}
			}
		}
		

		/// <summary>
		/// Usuwa zadane połączenia skądś OUT.
		/// </summary>
		public void RemoveOutputConnections (int veId, string vseName)
		{

			// Removes every output link with the given name. Matches are collected first and
			// removed after the loop, so the list being enumerated is not modified.
			List<MemCellsConnection> outputsConnections = this.GetOutputConnectionsFor (veId);

			if (outputsConnections != null)
			{
				
				List<MemCellsConnection> toDelete = new List<MemCellsConnection>();

				foreach (MemCellsConnection mcc in outputsConnections)
				{
					if (mcc.SourceVSEName.Equals(vseName))
					{
						List<MemCellsConnection> remoteConnections = GetInputConnectionsFor(mcc.TargetId);
						if (remoteConnections != null)
						{
							for (int i = 0; i < remoteConnections.Count; i++)
							{
                                if (remoteConnections[i].TargetId == mcc.SourceId &&
                                    remoteConnections[i].TargetVSEName == mcc.SourceVSEName)
                                {
                                    // The reversed copy's SourceId is the target element. Its
                                    // input ROM cell is cleared before the copy is removed.
                                    VEInVDProperties ve = (VEInVDProperties)this.IdsToReferences[remoteConnections[i].SourceId];
                                    MemCellHelper.ClearMemCellValue(ve.VE.GetROMCell(remoteConnections[i].SourceMemCellId));

                                    remoteConnections.RemoveAt(i);
                                    break;
                                }
							}
						}

						toDelete.Add(mcc);
					}
				}

				foreach (MemCellsConnection mcc in toDelete)
				{
					outputsConnections.Remove(mcc);
				}

			}
		}



		/// <summary>
		/// Tworzy połączenie między ICON-ami od VE i do VE
		/// </summary>
		/// <param name="sourceId"></param>
		/// <param name="targetId"></param>
		/// <param name="sourceType"></param>
		/// <param name="targetType"></param>
		public MemCellsConnection EstablishConnection(int sourceId, int targetId, VectorSubElementType sourceType, VectorSubElementType targetType, int sourceMemCellId, int targetMemCellId, string sourceName, string targetName)
		{
			// Creates a forward link and a reversed copy that share one id. The forward link is
			// stored under sourceId and the copy under targetId, each in the list chosen by its
			// own end's type. The id is drawn before any validation.
			Log.Debug("Establishing connection. sourceId = " + sourceId + ", targetId = " + targetId + ", sourceType = " + sourceType + ", targetType = " + targetType + ", sourceMemCellId = " + sourceMemCellId + ", targetMemCellId = " + targetMemCellId + ", sourceName = " + sourceName + ", targetName = " + targetName);

			int mccID = GenerateNextIdForMemCellsConnection();
			
			MemCellsConnection mcc = new MemCellsConnection(mccID, this, sourceId, targetId, sourceMemCellId, targetMemCellId, sourceName, targetName);

			MemCellsConnection backwardsConnection = new MemCellsConnection(mccID, this, targetId, sourceId, targetMemCellId, sourceMemCellId, targetName, sourceName);
			
			
			// Only input-to-output or output-to-input pairs pass. An input may not meet an input,
			// and an output may not meet an output.
			if ((sourceType == VectorSubElementType.Input && targetType != VectorSubElementType.Output) || (sourceType == VectorSubElementType.Output && targetType != VectorSubElementType.Input))
				throw new Exception (CorrelationsManager_Res.Exception_InputCanBeConnectedWithOutputOrViceVersa);

            // Źródło

			if (!fConnections.ContainsKey(sourceId))
				fConnections.Add (sourceId, new ConnectionDescriptor());

			// Descriptors are created on demand, so an object's first link needs no prior setup.
			ConnectionDescriptor leftCD = fConnections[sourceId];
			
			switch (sourceType)
            {
                case VectorSubElementType.Input:
                    //sprawdzenie, czy ten iov jest już gdzieś podpięty

                    //jeśli tak - informacja o tym i exit
                    foreach (MemCellsConnection currm in leftCD.InputToOutputConnections)
                    {
                        // An input memory cell accepts at most one link. A second attempt shows a
                        // message box and returns null.
                        if (currm.SourceMemCellId == sourceMemCellId)
                        {
                            MessageBox.Show(CorrelationsManager_Res.ThisInIsAlreadyConnectedToOut, CorrelationsManager_Res.Error_Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return null;
                        }
                    }

                    leftCD.InputToOutputConnections.Add(mcc);
                    break;
                case VectorSubElementType.Output:
                    leftCD.OutputToInputConnections.Add(mcc);
                    break;
            }

            // Miejsce przeznaczenia

			if (!fConnections.ContainsKey(targetId))
				fConnections.Add(targetId, new ConnectionDescriptor());

			ConnectionDescriptor rightCD = fConnections[targetId];

			switch (targetType)
            {
                case VectorSubElementType.Input:

                    //sprawdzenie, czy ten iov jest już gdzieś podpięty

                    //jeśli tak - informacja o tym i exit i undo
                    foreach (MemCellsConnection currm in rightCD.InputToOutputConnections)
                    {
                        if (currm.SourceMemCellId == targetMemCellId)
                        {
                            MessageBox.Show(CorrelationsManager_Res.ThisInIsAlreadyConnectedToOut, CorrelationsManager_Res.Error_Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                            // Here the target is an input, so the source was an output and the
                            // forward link went into OutputToInputConnections. Removing it there
                            // undoes the first half. The source descriptor created above may
                            // remain empty.
                            fConnections[sourceId].OutputToInputConnections.Remove(mcc);

                            return null;
                        }
                    }
                    
                    rightCD.InputToOutputConnections.Add (backwardsConnection);
					break;
				case VectorSubElementType.Output:
					rightCD.OutputToInputConnections.Add (backwardsConnection);
					break;
			}
			
			// Only the forward link is returned; the reversed copy is reachable through the
			// target's descriptor.
			return mcc;
		}



		/// <summary>
		/// Two checks: the id must be unused, and the same object must not already be stored under
		/// another id. ContainsValue is a linear scan.
		/// </summary>
		public void RegisterObject (IRomObject romObject)
		{
			Log.Debug(CorrelationsManager_Res.Debug_RegisteringObjectWithID + romObject.StandardROMObjectProperties.ObjectId);

			if (fIdsToReferences.ContainsKey(romObject.StandardROMObjectProperties.ObjectId))
				throw new Exception (CorrelationsManager_Res.Exception_WhatToDoRegisterAndAssignObjectId + romObject.StandardROMObjectProperties.ObjectId + CorrelationsManager_Res.Exception_AlreadyExists);
			if (fIdsToReferences.ContainsValue(romObject))
				throw new Exception(CorrelationsManager_Res.Exception_WhatToDoRegisterAndAssignObjectIdAlreadyContainsSuchValue);

			fIdsToReferences.Add(romObject.StandardROMObjectProperties.ObjectId, romObject);
		}


        
		/// <summary>
		/// Nie waliduje danych. W sensie, że jeżeli nie ma ścieżki, to ją tworzy. Jeżeli jest dziecko, i kolekcja dzieci dla rodzica istnieje, to wyrzuca wyjątek...
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="child"></param>
		public void CreateParentChildRelationship(IRomObject parent, IRomObject child)
		{
			// Uses the parent's current ObjectId, so the parent needs its id assigned before this
			// call.
			CreateParentChildRelationship (parent.StandardROMObjectProperties.ObjectId, child);
		}
		
		/// <summary>
		/// Tworzy relację rodzic-dziecko, używając ID.
		/// Nie waliduje danych. W sensie, że jeżeli nie ma ścieżki, to ją tworzy. Jeżeli jest dziecko, i kolekcja dzieci dla rodzica istnieje, to wyrzuca wyjątek...
		/// </summary>
		/// <param name="parId"></param>
		/// <param name="child"></param>
		public void CreateParentChildRelationship(int parId, IRomObject child)
		{
			// ParentId is set before the duplicate check, so it stays set even when the exception
			// is thrown.
			child.StandardROMObjectProperties.ParentId = parId;

			if (!fCorrelations.ContainsKey(parId))
			{
				fCorrelations.Add(parId, new List<int> ());
			}

			if (fCorrelations[parId].Contains(child.StandardROMObjectProperties.ObjectId)) throw new Exception (CorrelationsManager_Res.Exception_WhatToDoCreateParentChildRelationshipAlreadyContainsSuchChild);
			fCorrelations[parId].Add(child.StandardROMObjectProperties.ObjectId);
		}

        /// <summary>
        /// Does nothing when the parent is unchanged. Otherwise the id moves from the old parent's
        /// list to the new one. The old parent must have a list here, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void ChangeParentChildRelationShip(IRomObject child, int newParentID)
        {
            if (child.StandardROMObjectProperties.ParentId != newParentID)
            {
                int oldParentID = child.StandardROMObjectProperties.ParentId;
                child.StandardROMObjectProperties.ParentId = newParentID;

                if (!fCorrelations.ContainsKey(newParentID))
                {
                    fCorrelations.Add(newParentID, new List<int>());
                }

                fCorrelations[oldParentID].Remove(child.StandardROMObjectProperties.ObjectId);
                fCorrelations[newParentID].Add(child.StandardROMObjectProperties.ObjectId);
            }
        }

        /// <summary>
        /// Swaps a child id inside one parent's list, leaving ParentId untouched. Throws if
        /// newObjectID is already present. If oldObjectID is absent, nothing is removed but
        /// newObjectID is still appended.
        /// </summary>
        public void UpdateParentChildRelationShip(int parentID,int oldObjectID,int newObjectID)
        {
            if (!fCorrelations.ContainsKey(parentID))
            {
                fCorrelations.Add(parentID, new List<int>());
            }

            if (fCorrelations[parentID].Contains(newObjectID))
            {
                throw new Exception(CorrelationsManager_Res.Exception_WhatToDoCreateParentChildRelationshipAlreadyContainsSuchChild);
            }

            fCorrelations[parentID].Remove(oldObjectID);
            fCorrelations[parentID].Add(newObjectID);
        }

		/// <summary>
		/// Zwraca connectiony od VE do...
		/// </summary>
		/// <param name="objectId"></param>
		/// <returns></returns>
		public List<MemCellsConnection> GetInputConnectionsFor (int objectId)
		{
			// Returns null, not an empty list, when the object has no descriptor.
			if (!Connections.ContainsKey(objectId)) return null;
			return Connections[objectId].InputToOutputConnections;
		}

        /// <summary>
        /// Zwraca input MC dla zadanego objId.
        /// </summary>
        public  MemCellsConnection GetInputMemCellsConnectionFor(int veId, string vseName)
        {
            // Returns the first input link whose SourceVSEName matches, or null.
            List<MemCellsConnection> connections = GetInputConnectionsFor(veId);

            if (connections != null)
            {
                foreach (MemCellsConnection mcc in connections)
                {
                    if (mcc.SourceVSEName.Equals(vseName))
                    {
                        return mcc;
                    }
                }
            }

            return null;
        }
        
		
		/// <summary>
		/// Zwraca connectiony od do VE ze...
		/// </summary>
		/// <param name="objectId"></param>
		/// <returns></returns>
		public List<MemCellsConnection> GetOutputConnectionsFor (int objectId)
		{
			if (!Connections.ContainsKey(objectId)) return null;
			return Connections[objectId].OutputToInputConnections;
		}


		/// <param name="veId"></param>
		/// <returns></returns>
		public List<MemCellsConnection> GetOutputConnectionsFor (int veId, string vseName)
		{
			// Returns null, not an empty list, when nothing matches.
			List<MemCellsConnection> cons = GetOutputConnectionsFor(veId);
			List<MemCellsConnection> result = null;

			if (cons != null)
			{
				foreach (MemCellsConnection mcc in cons)
				{
					if (mcc.SourceVSEName.Equals(vseName))
					{
						if (result == null) result = new List<MemCellsConnection>();
						result.Add(mcc);
					}
				}
			}

			return result;

		}



		/// <summary>
		/// Zwraca dzieci dla zadanego nodeID
		/// </summary>
		/// <param name="parentId"></param>
		/// <returns></returns>
		public List<IRomObject> GetChildren (int parentId)
		{
			// Returns an empty list for a parent with no entry. Every child id must still be
			// registered, or the lookup throws KeyNotFoundException.
			List<IRomObject> result = new List<IRomObject>();
			if (!fCorrelations.ContainsKey(parentId)) return result;

			foreach (int childId in this.fCorrelations[parentId])
				result.Add(fIdsToReferences[childId]);

			return result;
		}




		/// <summary>
		/// Returns null instead of throwing for an unknown id.
		/// </summary>
		public IRomObject TryToGetObjectWithId (int id)
		{
			if (fIdsToReferences.ContainsKey(id))
				return fIdsToReferences[id];
			else
            {
	            return null;
            }
            
        }



	}
}
