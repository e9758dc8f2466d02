/*
 * Class with no members, so its instances carry nothing beyond their type.
 */
using UnityEngine;


public class ElsatorProject {
}
