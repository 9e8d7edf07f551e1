namespace VelviBex.IL
{
    /// <summary>
    /// DTO of a floor.
    /// </summary>
    public class HomerFloorDTO : HomerRomElementDTOBase
    {
        public string Name { get; set; }
        public bool IsVisibleOnRemoteControl { get; set; }
    }
}
