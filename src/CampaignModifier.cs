namespace TalnoNo
{
    /// <summary>
    /// The campaign modifiers, in the order of Constants.CAMPAIGNMODIFIERNAMES.
    /// </summary>
    public enum CampaignModifier
    {
        hotStart,
        hardcore,
        casual,
        partyWagon,
        llamas,
        triplets,
        permadeath,
        altspawn,
        noQuarter,
        combatant,
        chooser,
    }
}
