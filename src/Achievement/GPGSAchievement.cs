/*
 * Reports game progress to Google Play Games achievements, unlocking each tier whose threshold the
 * given value reaches. AllUpdateAchievement reads the current league, town hall level, map level,
 * avatar count and stage from UserDataManager, and passes each one to UpdateAchievement.
 * UpdateAchievement returns early unless the player is signed in, then dispatches by type to a
 * per-category method. Every tier method reports 100 percent for all thresholds at or below the
 * value, so lower tiers are reported again on each call rather than tracked locally.
 */
using GooglePlayGames;

namespace Achievement
{
	public class GPGSAchievement : AchievementBase
    {
        #region Interface Implementation
        public override void AllUpdateAchievement()
        {
            UpdateAchievement( ACHIEVEMENT_TYPE.PVP_LEAGUE,             JalroRio.GlobalBase<UserDataManager>.Instance.users_league.League_IDX );
            
            // The town hall record can be absent; in that case only this category is skipped and
            // the rest still report.
            UserDataManager.Users_Bldg user_bldg = JalroRio.GlobalBase<UserDataManager>.Instance.GetUserBuildingData(Global.DEF_BLDG_TYPE.DEF_BLDG_TYPE_TOWNHALL);
            if (user_bldg != null)
            {
                UpdateAchievement( ACHIEVEMENT_TYPE.TOWN_HALL_UPGRADE,    user_bldg.Bldg_Level );
            }
            
            UpdateAchievement( ACHIEVEMENT_TYPE.TOWN_EXPANSION,         JalroRio.GlobalBase<UserDataManager>.Instance.users.Town_Map_Level );
            UpdateAchievement( ACHIEVEMENT_TYPE.AVATA_COLLECTION,       JalroRio.GlobalBase<UserDataManager>.Instance.users_avatars.Count );
            // Stage_IDX is turned into completed acts of ten stages: stage 31 gives (31-1)/10 = 3,
            // which unlocks tiers 1 to 3, while stages 1 to 10 give 0 and unlock nothing.
            UpdateAchievement( ACHIEVEMENT_TYPE.ACT_CONQUEST,           (JalroRio.GlobalBase<UserDataManager>.Instance.users.Stage_IDX-1)/10 );
        }
        public override void UpdateAchievement(ACHIEVEMENT_TYPE achiType, int value)
        {
            // Without a signed-in Play Games session nothing is sent and nothing is queued, so
            // progress reaches the service only on a later call made after sign-in.
            if (PlayGamesPlatform.Instance.IsAuthenticated() == false)
                return;

            // Types with no case here are ignored silently.
            switch(achiType)
            {
                case ACHIEVEMENT_TYPE.TOWN_HALL_UPGRADE:        UpdateAchievement_TOWN_HALL_UPGRADE( value );       break;
                case ACHIEVEMENT_TYPE.AVATA_COLLECTION:         UpdateAchievement_AVATA_COLLECTION( value );        break;
                case ACHIEVEMENT_TYPE.TOWN_EXPANSION:           UpdateAchievement_TOWN_EXPANSION( value );          break;
                case ACHIEVEMENT_TYPE.PVP_LEAGUE:                UpdateAchievement_PVP_LEAGUE( value );               break;
                case ACHIEVEMENT_TYPE.ACT_CONQUEST:             UpdateAchievement_ACT_CONQUEST( value );            break;
            }
        }
        #endregion // Interface Implementation
        #region Private Method

        /// <summary>
        /// Thresholds are checked independently, not as else-if, so level 12 reports both the 5 and
        /// 10 tiers; the null callback means the outcome of each report is not observed.
        /// </summary>
        private void UpdateAchievement_TOWN_HALL_UPGRADE(int value)
        {
            if( value >= 5 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_HALL_UPGRADE_5", 100.0f, null );
            if( value >= 10 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_HALL_UPGRADE_10", 100.0f, null );
            if( value >= 15 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_HALL_UPGRADE_15", 100.0f, null );
            if( value >= 20 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_HALL_UPGRADE_20", 100.0f, null );
        }
        
        /// <summary>
        /// An avatar count of 4 unlocks the 3 and 4 tiers; fewer than 3 reports nothing.
        /// </summary>
        private void UpdateAchievement_AVATA_COLLECTION(int value)
        {
            if( value >= 3 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_AVATA_COLLECTION_3", 100.0f, null );
            if( value >= 4 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_AVATA_COLLECTION_4", 100.0f, null );
            if( value >= 5 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_AVATA_COLLECTION_5", 100.0f, null );
        }

        /// <summary>
        /// A map level of 1 or lower reports nothing; each level from 2 to 5 adds one tier.
        /// </summary>
        private void UpdateAchievement_TOWN_EXPANSION(int value)
        {
            if( value >= 2 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_EXPANSION_2", 100.0f, null );
            if( value >= 3 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_EXPANSION_3", 100.0f, null );
            if( value >= 4 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_EXPANSION_4", 100.0f, null );
            if( value >= 5 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_TOWN_EXPANSION_5", 100.0f, null );
        }
        
        /// <summary>
        /// A league index of 1 or below reports nothing; index 6 reports the tiers from 2 through
        /// 6, five reports in all.
        /// </summary>
        private void UpdateAchievement_PVP_LEAGUE(int value)
        {
            if( value >= 2 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_2", 100.0f, null );
            if( value >= 3 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_3", 100.0f, null );
            if( value >= 4 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_4", 100.0f, null );
            if( value >= 5 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_5", 100.0f, null );
            if( value >= 6 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_6", 100.0f, null );
            if( value >= 7 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_7", 100.0f, null );
            if( value >= 8 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_8", 100.0f, null );
            if( value >= 9 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_PVP_LEAGUE_9", 100.0f, null );
        }

        /// <summary>
        /// Receives completed act counts, so a value of 5 or more reports all five tiers.
        /// </summary>
        private void UpdateAchievement_ACT_CONQUEST(int value)
        {
            if( value >= 1 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_ACT_CONQUEST_1", 100.0f, null );
            if( value >= 2 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_ACT_CONQUEST_2", 100.0f, null );
            if( value >= 3 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_ACT_CONQUEST_3", 100.0f, null );
            if( value >= 4 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_ACT_CONQUEST_4", 100.0f, null );
            if( value >= 5 )	PlayGamesPlatform.Instance.ReportProgress( "ACHIEVEMENT_ID_ACT_CONQUEST_5", 100.0f, null );
        }
        #endregion // Private Method
    }
}
