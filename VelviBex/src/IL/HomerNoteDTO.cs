/*
 * Plain data holder for a note: its date, stored as a string, and its text.
 */
namespace VelviBex.IL
{
    public class HomerNoteDTO
    {
        #region Public Properties

        public string Date { get; set; }
        public string Text { get; set; }
        #endregion
    }
}
