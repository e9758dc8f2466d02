using Google.ProtocolBuffers;

/// <summary>
/// Template with no members of its own; everything comes from ElsatorTemplateLevel.
/// </summary>
public class ElsatorTemplate : ElsatorTemplateLevel
{

}
