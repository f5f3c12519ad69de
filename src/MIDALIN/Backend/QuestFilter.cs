namespace MIDALIN.Backend {
    /// <summary>
    /// Criteria for QuestManager.FilterQuests.
    /// </summary>
    public class QuestFilter {
    }
}
