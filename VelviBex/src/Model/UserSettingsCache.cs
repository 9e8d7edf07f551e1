/*
 * Holds at most one UserSettingsDTO in memory. SetCache replaces it and ClearCache drops it.
 * GetCache returns it only while HasCache is true and otherwise throws InvalidOperationException.
 */
using VelviBex.IL;

namespace VelviBex.Model
{
    public class UserSettingsCache : IUserSettingsCache
    {
        public bool HasCache
        {
            get { return Cache != null; }
        }

        public UserSettingsDTO GetCache()
        {
            if (!HasCache)
                throw new System.InvalidOperationException(global::VelviBex.Model.UserSettingsCache_Res.InvalidOperationException_ObjectHasNoCacheAtThisMomentCallHasCache);
            return Cache;
        }

        public void SetCache(UserSettingsDTO userSettingsDto)
        {
            // Rejecting null keeps HasCache true after every successful SetCache.
            if (userSettingsDto == null)
            {
                throw new System.ArgumentNullException(nameof(userSettingsDto));
            }

            ClearCache();
            Cache = userSettingsDto;
        }

        public void ClearCache()
        {
            Cache = null;
        }

        private UserSettingsDTO Cache { get; set; }
    }
}
