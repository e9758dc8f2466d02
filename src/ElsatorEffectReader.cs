/*
 * Effect record that adds no members to those of ElsatorBaseReader.
 */
using Google.ProtocolBuffers;
using brivivo;
using UnityEngine;

public class ElsatorEffectReader : ElsatorBaseReader{
    
}
