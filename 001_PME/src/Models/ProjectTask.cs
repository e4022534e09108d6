/*
 * Task type of knowledge object; all its members come from KnowledgeObject.
 */
using PME.Core.Base;

namespace PME.Models;

public class ProjectTask : KnowledgeObject
{
}
