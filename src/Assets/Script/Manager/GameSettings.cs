/*
 * Holds the per-game settings toggles, exposes them as properties, and writes and reads them as
 * save data through ISerializableData. Serialize builds a dictionary keyed by each SaveLoadItem's
 * integer value as a string. It also nests DataTrackBase's own serialized data, and Deserialize
 * reads the same keys back. Reset restores defaults for part of the flags and refreshes the
 * Facebook state from SocialManager; Initialize only calls Reset.
 */
using System;
using Assets.ServiceSocial;
using UnityEngine;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    public class GameSettings : Assets.Script.Plugin.Utilities.Singleton<GameSettings>,
        ISerializableData
    {
        /// <summary>
        /// Each member's integer value, as a string, is its save key: WORLDLINKLINEON is "0" and
        /// DATATRACKBASE is "8". Reordering or inserting members changes the keys, so existing
        /// saves would read back into different fields.
        /// </summary>
        enum SaveLoadItem
        {
            WORLDLINKLINEON,
            USERDISASTERCREATION,
            USERDISASTERENHANCEMENT,
            ROTATIONLOCK,
            ISUSEOLDTIMEPHASE,
            ISENABLESECDISASTER,
            ISENABLEHUMANCONFLICT,
            ISENHANCEHUMANCONFLICT,
            DATATRACKBASE,
            ISUSEHIGHQUALITY,
        }
        //--工具設定值
        bool _worldLinkLineOn;
        bool _userDisaterCreation = true;
        /// <summary>
        /// Kept only in memory: neither Reset nor the save data touches it.
        /// </summary>
        bool _autoDisasterCreation;
        bool _userDisaterEnhancement;
        bool _rotationLock = true;
        bool _IsUseOldTimePhase = true;
        /// <summary>
        /// Not part of the save data; Reset refreshes it from SocialManager.
        /// </summary>
        private bool _IsFacebookConnected = false;
        public bool IsFacebookConnected
        {
            get { return _IsFacebookConnected; }
            set { _IsFacebookConnected = value; }
        }
        public bool IsUseOldTimePhase
        {
            get { return _IsUseOldTimePhase; }
            set { _IsUseOldTimePhase = value; }
        }
        private bool _IsEnableSecDisaster = true;
        public bool IsEnableSecDisaster
        {
            get { return _IsEnableSecDisaster; }
            set { _IsEnableSecDisaster = value; }
        }
        private bool _IsEnableHumanConflict = true;
        public bool IsEnableHumanConflict
        {
            get { return _IsEnableHumanConflict; }
            set { _IsEnableHumanConflict = value; }
        }
        bool _IsEnhanceHumanConflict = false;
        public bool IsEnhanceHumanConflict
        {
            get { return _IsEnhanceHumanConflict; }
            set { _IsEnhanceHumanConflict = value; }
        }
        bool _IsEnableDragDisaster = true;
        public bool IsEnableDragDisaster
        {
            get { return _IsEnableDragDisaster; }
            set { _IsEnableDragDisaster = value; }
        }

        private bool _IsSound = true;
        public bool IsSound
        {
            get { return _IsSound; }
            set { _IsSound = value; }
        }


        public bool userDisaterCreation
        {
            get
            {
                return _userDisaterCreation;
            }
            set
            {
                _userDisaterCreation = value;
            }
        }

        public bool autoDisasterCreation
        {
            get
            {
                return _autoDisasterCreation;
            }
            set
            {
                _autoDisasterCreation = value;
            }
        }

        public bool userDisaterEnhancement
        {
            get
            {
                return _userDisaterEnhancement;
            }
            set
            {
                _userDisaterEnhancement = value;
            }
        }

        public bool rotationLock
        {
            get { return _rotationLock; }
            set { _rotationLock = value; }
        }

        /// <summary>
        /// Restores defaults only for creation, link line, enhancement, rotation lock, time phase
        /// and the Facebook state. The secondary-disaster, human-conflict, drag-disaster, sound and
        /// automatic-creation flags keep their current values.
        /// </summary>
        public void Reset()
        {
            _userDisaterCreation = true;
            _worldLinkLineOn = false;
            _userDisaterEnhancement = false;
            _rotationLock = true;
            _IsUseOldTimePhase = true;
            _IsFacebookConnected = false;

            // When a facebook object exists, its IsLogin replaces the false default; otherwise the
            // flag stays false.
            if (SocialManager.Instance.facebook != null)
                _IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;
        }

        public void Initialize()
        {
            Reset();
        }

        /// <summary>
        /// Example: ROTATIONLOCK has value 3, so its key is "3".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        public virtual System.Collections.Generic.Dictionary<string, object> Serialize(SerializationContext context)
        {
            System.Collections.Generic.Dictionary<string, object> serilizedData = new System.Collections.Generic.Dictionary<string, object>();
            serilizedData[T(SaveLoadItem.WORLDLINKLINEON)] = _worldLinkLineOn;
            serilizedData[T(SaveLoadItem.USERDISASTERCREATION)] = _userDisaterCreation;
            serilizedData[T(SaveLoadItem.USERDISASTERENHANCEMENT)] = _userDisaterEnhancement;
            serilizedData[T(SaveLoadItem.ROTATIONLOCK)] = _rotationLock;
            serilizedData[T(SaveLoadItem.ISUSEOLDTIMEPHASE)] = _IsUseOldTimePhase;
            serilizedData[T(SaveLoadItem.ISENABLESECDISASTER)] = _IsEnableSecDisaster;
            serilizedData[T(SaveLoadItem.ISENABLEHUMANCONFLICT)] = _IsEnableHumanConflict;
            serilizedData[T(SaveLoadItem.ISENHANCEHUMANCONFLICT)] = _IsEnhanceHumanConflict;
            // DataTrackBase's state is stored as a nested entry under key "8", so it is saved and
            // loaded together with these settings.
            serilizedData[T(SaveLoadItem.DATATRACKBASE)] = DataTrack.DataTrackBase.Instance.Serialize(context);

            return serilizedData;
        }

        /// <summary>
        /// Reads back exactly the keys Serialize writes. IsFacebookConnected, autoDisasterCreation,
        /// IsEnableDragDisaster and IsSound are not in the data and keep their current values.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            _worldLinkLineOn = System.Convert.ToBoolean(data[T(SaveLoadItem.WORLDLINKLINEON)]);
            _userDisaterCreation = System.Convert.ToBoolean(data[T(SaveLoadItem.USERDISASTERCREATION)]);
            _userDisaterEnhancement = System.Convert.ToBoolean(data[T(SaveLoadItem.USERDISASTERENHANCEMENT)]);
            _rotationLock = System.Convert.ToBoolean(data[T(SaveLoadItem.ROTATIONLOCK)]);
            _IsUseOldTimePhase = System.Convert.ToBoolean(data[T(SaveLoadItem.ISUSEOLDTIMEPHASE)]);
            _IsEnableSecDisaster = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENABLESECDISASTER)]);
            _IsEnableHumanConflict = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENABLEHUMANCONFLICT)]);
            _IsEnhanceHumanConflict = System.Convert.ToBoolean(data[T(SaveLoadItem.ISENHANCEHUMANCONFLICT)]);

            // The nested entry is read as a Dictionary<string, object> and wrapped in a
            // CWDictionary before DataTrackBase reads it.
            CWDictionary<string, object> dataTrackBaseInfo = new CWDictionary<string, object>(data[T(SaveLoadItem.DATATRACKBASE)] as System.Collections.Generic.Dictionary<string, object>);
            DataTrack.DataTrackBase.Instance.Deserialize(context, dataTrackBaseInfo);
        }
    }
}
