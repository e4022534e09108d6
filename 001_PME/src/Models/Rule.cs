/*
 * Declares Rule as an internal class with no members.
 */
namespace PME.Models;

class Rule
{
 
}
