/*
 * Plain record holding a task's _id and hash alongside user, project and package_hash strings.
 */
using Google.ProtocolBuffers;

public class ElsatorTask
{
    public string _id = string.Empty;
    public string hash = string.Empty;
    public string user = string.Empty;
    public string project = string.Empty;
    public string package_hash = string.Empty;
}
