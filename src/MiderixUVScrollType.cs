/*
 * Two UV scroll modes, plain scrolling or tiled animation, UVScroll default.
 */
using UnityEngine;

public enum MiderixUVScrollType
{
    UVScroll,           //単純にずりずり動かすやつ
    TileAnimation,      //無限スクロールする背景(ラナバトル向け)
}
