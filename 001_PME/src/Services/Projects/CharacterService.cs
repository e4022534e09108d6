/*
 * Creates a character from a name, species and description, appends it to the document's
 * Characters list, and calls document.Project.Save() before returning it.
 */
using PME.Models;
using PME.Storage.FileModels;

namespace PME.Services.Projects;

public class CharacterService
{
    public Character CreateCharacter(
        UpmxDocument document,
        string name,
        string species,
        string description)
    {
        var character = new Character
        {
            Name = name,
            Species = species,
            Description = description
        };

        document.Characters.Add(
            character);

        // Called after the Add so that the character is already in the document when Save runs.
        document.Project.Save();

        return character;
    }
}
