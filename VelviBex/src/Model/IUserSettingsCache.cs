using VelviBex.IL;

namespace VelviBex.Model
{
    /// <summary>
    /// Keeps the last user settings written to the controller.
    /// </summary>
    public interface IUserSettingsCache
    {
        bool HasCache { get; }
        UserSettingsDTO GetCache();
        void SetCache(UserSettingsDTO userSettingsDto);
        void ClearCache();
    }
}
