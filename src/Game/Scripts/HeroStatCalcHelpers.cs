/*
 * Equips a gear on a hero entity and shows the resulting change. Hero stats and power are computed
 * from the same level, promotion, star and gear inputs before and after the gear slot is replaced.
 * A particle effect at the hero's position then shows both stat sets and the power gain, and the
 * replaced gear id goes back to the caller.
 */
using BrataRen.MergeKingdom;

namespace Game.Scripts
{
    public class HeroStatCalcHelpers
    {
        #region Stat Calc and Popup
        public static string CalcAndShowGearUpgradePopup(Entitas.Entity gearHolder, BrataRen.MergeKingdom.Data.GearData gearData, BrataRen.MergeKingdom.Data.DataProvider dataProvider, BrataRen.MergeKingdom.ObjectFactory objectFactory, BrataRen.MergeKingdom.AudioService audioService)
        {
            var databaseVO = dataProvider.GetObject(gearHolder.hut.harvestersId);
            var oldHeroStats = dataProvider.CalculateHeroStats(databaseVO.objectType, gearHolder.heroLevel.experience, gearHolder.heroLevel.promotionLevel, gearHolder.heroLevel.starLevel, gearHolder.gearHolder.GetAllGearsId(true));
            var oldHeroPower = dataProvider.GetHeroPower(databaseVO.objectType, gearHolder.heroLevel.experience, gearHolder.heroLevel.promotionLevel, gearHolder.heroLevel.starLevel, gearHolder.gearHolder.GetAllGearsId(true));


            audioService.PlayEffect(gearData.onEquipAudioClipId, 1f, 1f, false);
            // This must run between the two calculation pairs: only the gear list differs between
            // the old and new values, so their difference reflects this gear alone.
            var oldGearId = gearHolder.gearHolder.AddOrReplaceGear(gearData.gearId, gearData.type);


            var newHeroStats = dataProvider.CalculateHeroStats(databaseVO.objectType, gearHolder.heroLevel.experience, gearHolder.heroLevel.promotionLevel, gearHolder.heroLevel.starLevel, gearHolder.gearHolder.GetAllGearsId(true));
            var newHeroPower = dataProvider.GetHeroPower(databaseVO.objectType, gearHolder.heroLevel.experience, gearHolder.heroLevel.promotionLevel, gearHolder.heroLevel.starLevel, gearHolder.gearHolder.GetAllGearsId(true));
            
            //hero power
            var powerChange = newHeroPower - oldHeroPower;

            //display popup
            var popupPos = gearHolder.GetPosition();
            var go = objectFactory.CreateParticleFX("addedStats", popupPos);
            // Power text appears only on a gain; for example, 120 to 135.4 gives 15.4, which the
            // ceiling helper formats. A zero change or a loss passes an empty string instead.
            go.GetComponent<AddedStatFX>().DisplayStats("equip", oldHeroStats, newHeroStats, (powerChange>0)?MergeKingdomUtils.GetFormattedCeilingValue(powerChange):string.Empty);
            return oldGearId;
        }
        #endregion
    }
}
