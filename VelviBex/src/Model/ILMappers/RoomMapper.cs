/*
 * Converts a room to and from a HomerRoomDTO. ToDTO copies the standard properties, name, name
 * offsets and wall vertices into a new DTO. ToRealObject writes them back onto an existing room
 * and replaces its walls with a closed polyline scaled by the display projection.
 */
using System.Windows;
using System.Windows.Media;
using VelviBex.IL;
using VelviBex.Utils;
using WELLERO.PropertiesOfVisuals;

namespace VelviBex.Model.ILMappers {
    public static class RoomMapper {
        public static HomerRoomDTO ToDTO(Room room) {
            var dto = new HomerRoomDTO {
                StandardRomObjectPropertiesDTO = StandardRomObjectPropertiesMapper.ToDTO(room.StandardROMObjectProperties),
                Name = room.Name,
                NameTranslationX = room.NameTranslationX,
                NameTranslationY = room.NameTranslationY,
                Vertices = new Point[room.Walls.Points.Length]
            };
            // Points are copied one by one into a new array, so the DTO does not share the walls'
            // array.
            for (int i = 0; i < dto.Vertices.Length; i++) {
                dto.Vertices[i] = room.Walls.Points[i];
            }
            return dto;
        }

        /// <summary>
        /// The room is edited in place. Wall pen and fill are not in the DTO, so they are rebuilt
        /// here.
        /// </summary>
        public static void ToRealObject(
            Room room,
            HomerRoomDTO roomDTO,
            DisplayTransformProjection dtp
            ) {
            StandardRomObjectPropertiesMapper.ToRealObject(room.StandardROMObjectProperties, roomDTO.StandardRomObjectPropertiesDTO);

            room.Name = roomDTO.Name;
            room.NameTranslationX = roomDTO.NameTranslationX;
            room.NameTranslationY = roomDTO.NameTranslationY;

            // Walls are rebuilt rather than edited; pen width scales with the inverse display
            // scale, so 15 stays 15 only at scale one.
            room.Walls = new PropertiesOfPolyline(
                        new Pen(Consts.RoomWallsColor, 15 * dtp.AsRealInversedScale),
                        Brushes.Beige,
                        roomDTO.Vertices,
                        isClosed: true,
                        id: 0
                        );
        }
    }
}
