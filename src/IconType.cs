/*
 * Three icon kinds numbered from one, so a default value of zero matches none of them.
 */
using UnityEngine;

public enum IconType {
    GameObject = 1,
    Skill = 2,
    Item = 3,
}
