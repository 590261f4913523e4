/*
 * Drives one attribute row of the stats page and lets the player stage attribute points before
 * they are committed. Each frame, Update reads the main player's PlayerStats and the GameManager
 * attribute definitions for slot _dataID. While nothing is staged, the row mirrors the stored
 * value. Once points are staged, it shows _heldAttributeValue in green instead. Staging moves
 * points out of the stats cell's shared _phantomAtbPoints pool and back again, and each move asks
 * the stats cell to re-project its preview. Held-button flags repeat the add or remove every
 * frame, throttled by a 0.1 second input buffer.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeListDataEntry : ListDataEntry
{
        private GameManager _gm;
        private PlayerStats _pStats;

        [Header("Stats Cell ListData")]
        [SerializeField] private Image      _attributeIcon              = null;
        public Button                       _attributeButton_singlePoint;
        public Button                       _attributeButton_removePoint;
        [SerializeField] private Text       _attributeValueText         = null;
        public Animator                     _attributeAnimator          = null;
        /// <summary>
        /// True while this row has staged points. While false, Handle_AttributeData overwrites
        /// _heldAttributeValue from PlayerStats and resets _pointsPutIn to 0 every frame, so the
        /// held value equals the stored value plus _pointsPutIn.
        /// </summary>
        public bool     _isApplyingAttributePoints                      = false;
        public int      _heldAttributeValue                             = 0;
        public int      _pointsPutIn                                    = 0;
        private ScriptableStatAttribute     _scriptableAttribute;

        [SerializeField] private Vector2    _tooltipAnchorPos           = Vector2.zero;
        /// <summary>
        /// Seconds left before another add or remove is accepted. Each change sets it to 0.1, so a
        /// held button repeats about ten times a second rather than once per frame.
        /// </summary>
        private float   _inputBuffer                                    = 0f;
        private bool                        _heldUpPointButton          = false;
        private bool                        _heldDownPointButton        = false;

        [Header("Audio")]
        [SerializeField] private AudioSource    _aSrc_upAttribute       = null;
        [SerializeField] private AudioSource    _aSrc_downAttribute     = null;
        private void Update() => Handle_AttributeData();
        
        /// <summary>
        /// While either flag is true, every Update calls the matching add or remove method, which
        /// the input buffer throttles.
        /// </summary>
        public void Hold_UpPointButton(bool _isTrue) => _heldUpPointButton = _isTrue;
        public void Hold_DownPointButton(bool _isTrue) => _heldDownPointButton = _isTrue;

        #region Handling
            private void Handle_AttributeData()
            {
                if(!GameManager._current)
                { return; }
 
                if(!Player._mainPlayer)
                { return; } 

                // The countdown runs before the empty-slot check below, so it keeps falling even
                // for an unused slot.
                if(_inputBuffer > 0)
                { _inputBuffer -= Time.deltaTime; }

                // PlayerStats is looked up once the main player exists and is reused after that.
                if(_pStats == null)
                 { _pStats = Player._mainPlayer.GetComponent<PlayerStats>(); }

                // An empty name marks an unused slot at this index, and the row then skips all
                // display and input handling.
                if(_pStats._playerAttributes[_dataID]._attributeName == string.Empty)
                { return; }

                _gm = GameManager._current;
                
                // Name and icon come from the GameManager definitions at the same _dataID index
                // used for _playerAttributes, so the two arrays are read in parallel.
                _dataNameText.text          = _gm._statLogics._statAttributes[_dataID]._attributeName;
                _attributeIcon.sprite       = _gm._statLogics._statAttributes[_dataID]._attributeIcon;

                if(!_isApplyingAttributePoints)
                {
                    // With nothing staged, add needs at least one phantom point, and remove is off
                    // because there is nothing to take back.
                    _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints >= 1;
                    _attributeButton_removePoint.interactable = false;

                    _attributeValueText.text = $"{_pStats._playerAttributes[_dataID]._attributeValue}";
                    _heldAttributeValue      = _pStats._playerAttributes[_dataID]._attributeValue;
                    _attributeValueText.color = Color.white;
                    _pointsPutIn             = 0;
                }
                else
                {
                    _attributeValueText.text = $"{_heldAttributeValue}";
                    // The colour only turns green here; it returns to white once removing the last
                    // point clears the staging flag and the branch above runs again.
                    if(_pointsPutIn > 0)
                    { _attributeValueText.color = Color.green; }

                    _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints > 0;
                    _attributeButton_removePoint.interactable = _pointsPutIn > 0;
                }

                if(_heldUpPointButton)
                { Init_ApplyAttributePoint(); }

                if(_heldDownPointButton)
                { Init_RemoveAttributePoint(); }
            }

        #endregion 
        #region Systems
            /// <summary>
            /// Stages one point. It is refused when the player has no real attribute points, while
            /// the buffer runs, or when the phantom pool is empty. Example: with pool 3 and stored
            /// value 5, one call leaves held 6, _pointsPutIn 1 and pool 2, then the stats cell
            /// re-projects.
            /// </summary>
            public void Init_ApplyAttributePoint()
            {
                PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

                if(_pStats._currentAttributePoints <= 0)
                { return; }

                if(_inputBuffer > 0)
                { return; }

                if(TabMenu._current._statsCell._phantomAtbPoints <= 0)
                { return; }

                _isApplyingAttributePoints = true;
                _heldAttributeValue++;
                _pointsPutIn++;

                TabMenu._current._statsCell._phantomAtbPoints--;
                TabMenu._current._statsCell.Project_PhantomAttributeStats();

                // Stop before Play restarts the clip, so rapid repeats retrigger it from the
                // start.
                _aSrc_upAttribute.Stop();
                _aSrc_upAttribute.Play();

                _inputBuffer = 0.1f;
            }
            /// <summary>
            /// Reverses one Init_ApplyAttributePoint and returns the point to the phantom pool. It
            /// does nothing unless this row is staging.
            /// </summary>
            public void Init_RemoveAttributePoint()
            {
                PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

                if(!_isApplyingAttributePoints)
                { return; }
                
                if(_pStats._currentAttributePoints <= 0)
                {  return; }

                if(_pointsPutIn <= 0)
                { _isApplyingAttributePoints = false; return; }

                if(_inputBuffer > 0)
                { return; }

                _heldAttributeValue--;
                _pointsPutIn--;

                TabMenu._current._statsCell._phantomAtbPoints++;
                TabMenu._current._statsCell.Project_PhantomAttributeStats();

                // Reaching zero ends staging, so the next Update goes back to mirroring the stored
                // value.
                if(_pointsPutIn == 0)
                {  _isApplyingAttributePoints = false; }

                _aSrc_downAttribute.Stop();
                _aSrc_downAttribute.Play();

                _inputBuffer = 0.1f;
            }
        #endregion

        /// <summary>
        /// Finds the definition whose name matches this row's attribute by linear search rather
        /// than by index. If none matches, _scriptableAttribute keeps its earlier value. It then
        /// shows the generic tooltip with its descriptor, using an empty string for null, at this
        /// row's anchor.
        /// </summary>
        public void Init_TooltipInfo()
        {
            for(int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
            {
                if(_pStats._playerAttributes[_dataID]._attributeName == GameManager._current._statLogics._statAttributes[i]._attributeName)
                { 
                    _scriptableAttribute = GameManager._current._statLogics._statAttributes[i]; 
                    break; 
                }
            }
            ToolTipManager._current.Apply_GenericToolTip(_scriptableAttribute._attributeDescriptor ?? "");
            ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(_tooltipAnchorPos);
            ToolTipManager._current._genericToolTip.Enable_ToolTip();
        }
        
        public void Disable_TooltipInfo()
        {
            ToolTipManager._current._genericToolTip.Disable_ToolTip();
        }
}
