/*
 * Supported languages, with JAPANESE first at zero and so the default.
 */
using UnityEngine;

public enum LANGUAGE_KEY
{
    JAPANESE,
    ENGLISH,
    KOREAN,
    CHINESE,
    SPANISH,
}
