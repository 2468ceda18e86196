/*
 * Holds one combo box entry: a caption, an image and a disabled flag serialized by Unity, plus a
 * selection callback. Setting Caption, Image or IsDisabled through the properties calls OnUpdate
 * so the owner can refresh; constructors write the fields directly and raise no update.
 * Constructors cover text-only, image-only and combined entries, with or without a disabled flag
 * or callback, and members not passed keep null or false.
 */
using UnityEngine;

namespace Talmevia
{
    namespace uGUI
    {
        [System.Serializable]
        public class ComboBoxItem
        {
            /// <summary>
            /// 表示テキスト
            /// </summary>
            [SerializeField]
            string _caption;

            /// <summary>
            /// 表示画像
            /// </summary>
            [SerializeField]
            Sprite _image;

            /// <summary>
            /// Serialized so a disabled state set in the Inspector is kept; constructors without a
            /// disabled parameter leave it false.
            /// </summary>
            [SerializeField]
            bool _isDisabled;

            /// <summary>
            /// 選択時コールバック
            /// </summary>
            public System.Action OnSelect;

            /// <summary>
            /// Internal, so only code in the same assembly, such as the owning combo box, can
            /// subscribe to changes made through the properties.
            /// </summary>
            internal System.Action OnUpdate;

            public ComboBoxItem(string caption)
            {
                _caption = caption;
            }

            public ComboBoxItem(Sprite image)
            {
                _image = image;
            }

            public ComboBoxItem(string caption, bool disabled)
            {
                _caption = caption;
                _isDisabled = disabled;
            }

            public ComboBoxItem(Sprite image, bool disabled)
            {
                _image = image;
                _isDisabled = disabled;
            }

            public ComboBoxItem(string caption, Sprite image, bool disabled)
            {
                _caption = caption;
                _image = image;
                _isDisabled = disabled;
            }

            /// <summary>
            /// The only constructor that sets every member; the others leave the ones they omit at
            /// null or false.
            /// </summary>
            public ComboBoxItem(string caption, Sprite image, bool disabled, System.Action onSelect)
            {
                _caption = caption;
                _image = image;
                _isDisabled = disabled;
                OnSelect = onSelect;
            }

            /// <summary>
            /// 文字と画像の登録
            /// </summary>
            /// <param name="caption"></param>
            /// <param name="image"></param>
            /// <param name="onSelect"></param>
            public ComboBoxItem(string caption, Sprite image, System.Action onSelect)
            {
                _caption = caption;
                _image = image;
                OnSelect = onSelect;
            }

            /// <summary>
            /// 文字
            /// </summary>
            /// <param name="caption"></param>
            /// <param name="onSelect"></param>
            public ComboBoxItem(string caption, System.Action onSelect)
            {
                _caption = caption;
                OnSelect = onSelect;
            }

            /// <summary>
            /// 画像
            /// </summary>
            /// <param name="image"></param>
            /// <param name="onSelect"></param>
            public ComboBoxItem(Sprite image, System.Action onSelect)
            {
                _image = image;
                OnSelect = onSelect;
            }

            /// <summary>
            /// Each setter stores the value and then calls OnUpdate if it is set, so changes after
            /// construction reach the display, unlike values given to a constructor.
            /// </summary>
            public string Caption
            {
                get
                {
                    return _caption;
                }
                set
                {
                    _caption = value;
                    if (OnUpdate != null)
                    {
                        OnUpdate();
                    }
                }
            }

            public Sprite Image
            {
                get
                {
                    return _image;
                }
                set
                {
                    _image = value;
                    if (OnUpdate != null)
                    {
                        OnUpdate();
                    }
                }
            }

            /// <summary>
            /// Only records the flag and signals OnUpdate; this class itself neither blocks
            /// selection nor invokes OnSelect.
            /// </summary>
            public bool IsDisabled
            {
                get
                {
                    return _isDisabled;
                }
                set
                {
                    _isDisabled = value;
                    if (OnUpdate != null)
                    {
                        OnUpdate();
                    }
                }
            }

        }
    }
}
