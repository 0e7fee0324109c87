/*
 * PropertyAttribute holding list display options: an optional header and whether dragging, adding
 * and removing are allowed, all enabled by default.
 */
using UnityEngine;

public class ReorderableAttribute : PropertyAttribute
{
    public string header;
    public bool draggable;
    public bool displayAddButton;
    public bool displayRemoveButton;
    public ReorderableAttribute (string header = null, bool draggable = true, bool addButton = true, bool removeButton = true )
    {
        this.header = header;
        this.draggable = draggable;
        this.displayAddButton = addButton;
        this.displayRemoveButton = removeButton;
    }
}
