/*
 * Copies the properties every ROM object carries between the model object and its DTO: ids,
 * router, network and node fields, position, class, preset and tag. The per-type mappers in this
 * namespace call it for their shared part.
 */
using VelviBex.IL;
using WELLERO.Helpers;
using WELLERO.Model;

namespace VelviBex.Model.ILMappers {
    public static class StandardRomObjectPropertiesMapper {
        public static StandardRomObjectPropertiesDTO ToDTO(StandardROMObjectProperties prop) {
            var dto = new StandardRomObjectPropertiesDTO {
                Protocol = MemCellHelper.ParseProtocol(prop.Protocol),
                Class = prop.Class,
                RouterID = prop.RouterID,
                NetworkID = prop.NetworkID,
                ObjectId = prop.ObjectId,
                ParentId = prop.ParentId,
                PosX = prop.PosX,
                PosY = prop.PosY,
                Preset = prop.Preset,
                Tag = prop.Tag,
                NodeID = prop.NodeID
            };
            return dto;
        }

        public static void ToRealObject(
            StandardROMObjectProperties prop,
            StandardRomObjectPropertiesDTO propDTO
            ) {
            prop.Protocol = propDTO.Protocol.ToString();
            prop.Class = propDTO.Class;
            prop.RouterID = propDTO.RouterID;
            prop.NetworkID = propDTO.NetworkID;
            // ObjectId and ParentId are also overwritten from the DTO, so applying a DTO can
            // change the object's identity and its parent link.
            prop.ObjectId = propDTO.ObjectId;
            prop.ParentId = propDTO.ParentId;
            prop.PosX = propDTO.PosX;
            prop.PosY = propDTO.PosY;
            prop.Preset = propDTO.Preset;
            prop.Tag = propDTO.Tag;
            prop.NodeID = propDTO.NodeID;
        }
    }
}
