/*
 * A cutscene global event that, at runtime, grants a configured skin index to the player, makes it
 * the current skin and applies it to the map objects listed for that skin. Initialize must run
 * before Trigger, because it resolves the skin status and the skin item that Trigger uses.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CinemaDirector
{
    [CutsceneItemAttribute("Utility", "Set Skin", CutsceneItemGenre.GlobalItem)]
    public class SetSkinEvent : CinemaGlobalEvent
    {
        [SerializeField]
        private string _skinId = string.Empty;

        [SerializeField]
        private int _index = 0;

        private SkinItem _skinItem;
        private SkinStatus _skinStatus;

        public SetSkinEvent()
        {

        }

        public override void Trigger()
        {
            // In edit mode nothing is granted, saved or applied.
            if (!Application.isPlaying)
                return;

            _skinStatus.GotSkin(_index, TrackGotSource.Cutscene, false);
            _skinStatus.CurrSkin = _index;
            SetSkin(_skinItem);
        }

        public override void Initialize()
        {
            base.Initialize();

            List<SkinItem> skinItem = SkinConfig.Current.GetItems(_skinId);
            _skinStatus = MapManager.Current.User.GetSkinStatus(_skinId);
            // _index selects by list position, not by SkinItem.index. An unknown _skinId yields an
            // empty list, so any index then throws.
            _skinItem = skinItem[_index];
        }

        private void SetSkin(SkinItem skinItem)
        {
            if (skinItem != null)
            {
                for (int j = 0; j < skinItem.objs.Count; j++)
                {
                    // Each obj id must be a key in Environments.
                    MapEnviromentObject temp = MapManager.Current.Environments[skinItem.objs[j]];
                    temp.SetSkin(skinItem.index);
                    temp.PlayAnim(temp.MapObjectItem.skinAnim);
                }
            }
        }
    }
}
