/*
 * Folder record that adds nothing to the shared fields and fill of ElsatorBaseReader.
 */
using UnityEngine;

public class ElsatorFolderReader : ElsatorBaseReader {
}
