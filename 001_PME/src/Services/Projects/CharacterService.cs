using PME.Models;
using PME.Storage.FileModels;

namespace PME.Services.Projects;

public class CharacterService
{
    /// <summary>
    /// The description goes into Notes, not Description, so it is not searched and the item may be
    /// flagged as undescribed.
    /// </summary>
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
            Notes = description
        };

        document.Characters.Add(
            character);

        // Saves through the Project right away, separate from ProjectService.SaveProject.
        document.Project.Save();

        return character;
    }
}
