/*
 * Contract for objects exposing a readable and writable selected flag.
 */
using UnityEngine;

public interface ISelectable
{
    bool IsSelect { get; set; }
}
