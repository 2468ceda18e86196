/*
 * Contract for objects exposing a readable and writable pressed flag.
 */
using UnityEngine;

public interface IPressable
{
    bool IsPress { get; set; }
}
