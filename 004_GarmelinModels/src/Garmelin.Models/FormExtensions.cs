/*
 * Gets the section at a zero-based position, counted in DisplayOrder order unless
 * orderByDisplayOrder is false. A null list gives null, and an index outside the list throws.
 */
using Garmelin.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class FormExtensions
{
    public static Section GetSectionByIndex(this List<Section> sections, int index, bool orderByDisplayOrder = true)
    {
        if (sections == null) return null;

        if (index < 0 || index >= sections.Count)
            throw new System.ArgumentOutOfRangeException(nameof(index));

        // Example: with DisplayOrder values 3, 1, 2, index 0 returns the section whose
        // DisplayOrder is 1.
        return orderByDisplayOrder ? sections.OrderBy(s => s.DisplayOrder).Skip(index).FirstOrDefault() : sections.Skip(index).FirstOrDefault();
    }
}
