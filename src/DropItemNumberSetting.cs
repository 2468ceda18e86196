/*
 * Writes the same given number, prefixed with "X ", into every TextMesh in the inspector-assigned
 * list, so all of them show identical text.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropItemNumberSetting : MonoBehaviour
{
    [SerializeField]
    List<TextMesh> m_NumberTextList = new List<TextMesh>();

    /// <summary>
    /// 数値の設定
    /// </summary>
    /// <param name="getNumber"></param>
    public void NumberSetting( int getNumber )
    {
        for ( int i = 0 ; i < m_NumberTextList.Count ; i++ ) {
            m_NumberTextList[i].text = "X " + getNumber;
        }
    }
}
