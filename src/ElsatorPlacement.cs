/*
 * Plain record pairing an active flag and a location_id with an ElsatorFile.
 */
using Google.ProtocolBuffers;

public class ElsatorPlacement
{
    public bool active;
    public int location_id;
    public ElsatorFile file;
}
