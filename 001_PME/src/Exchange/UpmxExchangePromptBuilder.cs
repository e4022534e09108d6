/*
 * Builds the text prompts that ask an AI assistant to return a project-memory JSON file in the
 * exchange schema. There are three prompts: a first export, a continuation seeded with the current
 * state, and an end-of-session extraction. The first export can take a project type, whose
 * guidance text is spliced in. The continuation prompt serializes a supplied package and embeds it
 * as the authoritative baseline. The extraction prompt embeds no state and points the AI to the
 * baseline given earlier in the conversation, so it belongs after a continuation prompt. All three
 * repeat one schema, using ExchangeVersion 1.0 and the three importance values the validator
 * accepts.
 */
namespace PME.Exchange;

/// <summary>
/// Holds no state. Each method only builds and returns a string, and each call creates its own
/// serializer options, so the prompts can be produced in any order and as often as needed.
/// </summary>
public static class UpmxExchangePromptBuilder
{
   /// <summary>
   /// Produces the first-export prompt. The guidance for the chosen type is looked up and
   /// concatenated between the schema and the numbered rules, under the PROJECT TYPE GUIDANCE
   /// heading. Nothing is escaped, so the guidance text becomes part of the prompt exactly as
   /// written. Unlike the two continuation prompts, this one treats ProjectProgress as optional. It
   /// asks for null percentages whenever the source gives none, and forbids deriving an overall
   /// figure just because stages or tasks are listed.
   /// </summary>
   public static string BuildProjectKnowledgePrompt(
    UpmxProjectType projectType)
{
    // The guidance is fetched before the return so it can be concatenated into the middle of the
    // verbatim literal. For example, BookPublishing puts the Book & Publishing type list and its
    // Outline-to-Publishing stage names under the guidance heading, just after the schema.
    var projectGuidance =
        GetProjectTypeGuidance(projectType);

    // Inside the verbatim literal each doubled quote emits one quote character, so the ProjectName
    // placeholder reaches the AI as "ProjectName": "" and OverallProgress as null, marking the
    // fields to fill. The prompt lines start at column zero because any leading spaces in a
    // verbatim literal would be sent as part of the prompt. The ExchangeVersion value 1.0 and the
    // Importance words Critical, Important and Reference match what UpmxExchangeValidator accepts.
    // A returned file using any other version string would fail validation with an
    // unsupported-version error.
    return @"You are preparing a project-memory export for UPMXS
(Universal Project Memory Exchange System).

Analyze the current project, conversation, uploaded files,
decisions, plans, requirements, constraints and current work.

Your goal is to provide only the knowledge required to
understand and continue the project in another AI system.

Create and return a downloadable .json file containing only valid JSON.

Do not return the JSON only as chat text.
Do not wrap the JSON in Markdown code fences.

Use this structure:

{
  ""ExchangeVersion"": ""1.0"",

  ""ProjectName"": """",
  ""ProjectPurpose"": """",

  ""CurrentGoal"": """",
  ""CurrentState"": """",
  ""CurrentTask"": """",
  ""NextStep"": """",

  ""ProjectProgress"": {
    ""OverallProgress"": null,
    ""CurrentStage"": """",
    ""Stages"": [
      {
        ""Name"": """",
        ""Progress"": null,
        ""Status"": """"
      }
    ]
  },

  ""CriticalDecisions"": [],
  ""Constraints"": [],
  ""Blockers"": [],

  ""KnowledgeItems"": [
    {
      ""Type"": """",
      ""Name"": """",
      ""Description"": """",
      ""Importance"": ""Critical"",
      ""CustomFields"": {}
    }
  ],

  ""Relationships"": [
    {
      ""SourceName"": """",
      ""TargetName"": """",
      ""RelationshipType"": """"
    }
  ],

  ""SourceAI"": """",
  ""SourceConversationSummary"": """"
}

PROJECT TYPE GUIDANCE:

" + projectGuidance + @"

RULES:

1. Do not assume fixed project categories.

2. Prefer standard UPMXS built-in types when they are relevant:

Character
Story
Page
Asset
Task
Decision

3. Create additional project-specific knowledge types when needed.

Examples may include:
Component,
Service,
Feature,
Bug,
Requirement,
Competitor,
CustomerSegment,
ResearchFinding,
Agent,
Tool,
Workflow,
Prompt,
Risk,
Experiment,
Setting,
Theme,
PlotEvent,
DevelopmentStage,
or any other appropriate type.

4. Importance must be one of:

Critical
Important
Reference

5. Critical means the information is required to continue
   the project correctly.

6. Important means it materially helps understand or continue
   the project.

7. Reference means useful supporting information that is not
   required for immediate continuation.

8. Include project-specific information inside CustomFields
   when it does not fit Name or Description.

9. Include relationships between knowledge items whenever
   those relationships are clearly supported.

10. Prefer only these standard UPMXS relationship types:

Contains
References
Uses
AppearsIn
DependsOn
CreatedFrom
RelatedTo

11. SourceName and TargetName should exactly match the names
    of the related KnowledgeItems.

12. Do not invent relationships merely to make the graph
    connected.

13. For every Critical or Important item, check whether the
    source clearly establishes at least one meaningful
    relationship.

14. Do not copy the full conversation unless absolutely needed.

15. SourceConversationSummary should contain a concise summary
    of how the project reached its current state.

16. Preserve important decisions and constraints even if they
    appear only once.

17. Include unresolved questions or problems as Blockers when
    they affect future work.

18. CurrentState should explain where the project stands now.

19. CurrentTask should identify what is being worked on now.

20. NextStep should identify the immediate next action.

PROJECT PROGRESS RULES:

21. Populate ProjectProgress only when the source material
    actually supports project progress information.

22. OverallProgress must be an integer from 0 to 100 when an
    explicit or clearly established overall percentage exists.

23. If overall progress is not supported by the source,
    set OverallProgress to null.

24. Do NOT estimate or invent an overall percentage merely
    because individual tasks or stages are listed.

25. CurrentStage should identify the current stage, phase,
    sprint or milestone when the source provides one.

26. Stages should contain meaningful project stages or phases
    only when such structure exists.

27. Stage Progress must be an integer from 0 to 100 when the
    source provides or clearly establishes that percentage.

28. If a stage exists but its percentage is unknown, set
    Progress to null.

29. Preserve explicit progress values from the source rather
    than recalculating them.

30. Status may contain values such as:
    Complete,
    Working,
    Current Stage,
    Not Started,
    Blocked,
    Verified,
    or another source-supported project status.

31. Do not force every project into numeric progress.
    A project may legitimately have no ProjectProgress data.

32. Do not invent information that is not present in the
    project material.

33. Create the final result as a downloadable .json file.

34. The file contents must contain valid JSON only.

35. Do not place the JSON only in the chat response.

36. Do not wrap the JSON in Markdown code fences.";
}
    /// <summary>
    /// Produces the continuation prompt. The supplied package is serialized to indented JSON and
    /// placed between banner lines as the authoritative state, followed by the output schema and
    /// the rules. Compared with the first export, ProjectProgress becomes mandatory and existing
    /// percentages must come back unchanged unless the conversation shows evidence. Any decrease
    /// must be explained in SourceConversationSummary. Changed items are to keep the same Type and
    /// Name so they can be matched against the stored ones rather than duplicated.
    /// </summary>
    public static string BuildContinuationPrompt(

    UpmxExchangePackage currentProjectState)

{

    // WriteIndented puts one property per line, which keeps the embedded state readable to the AI.
    // No naming policy is set, so property names appear exactly as declared on the package type.
    var serializerOptions =

        new System.Text.Json.JsonSerializerOptions

        {

            WriteIndented = true

        };



    // The serialized text is concatenated into the prompt without escaping. A null package is not
    // rejected here: the serializer writes it as the literal null, which then sits where the
    // authoritative state is expected.
    var currentProjectStateJson =

        System.Text.Json.JsonSerializer.Serialize(

            currentProjectState,

            serializerOptions);



    // Per its rules, the reply keeps the project-level fields as a full current picture: goal,
    // state, task, next step, decisions, constraints, unresolved blockers and progress.
    // KnowledgeItems are limited to new or genuinely changed entries, so a returned file is not a
    // complete copy of the knowledge set. Blockers leave the list only when clearly resolved.
    // Progress may only drop with a reason written into SourceConversationSummary.
    return @"You are continuing an existing project that is managed by UPMXS
(Universal Project Memory Exchange System).

UPMXS has supplied the authoritative project-memory state below.

Your task is to analyze the work that has occurred in the current
conversation since this project state was created and prepare an
updated UPMXS Exchange JSON file.

IMPORTANT:

The supplied UPMXS project state is authoritative.

Do NOT recreate the project from scratch.

Do NOT reinterpret established project information merely because
you would phrase it differently.

Do NOT rewrite unchanged knowledge.

Do NOT invent information.

Only propose additions or changes that are clearly supported by
the work performed, decisions made, files created, tests completed,
problems discovered, requirements changed, or progress achieved
during the continuation.

The returned file must remain compatible with the standard UPMXS
Exchange format.

============================================================
CURRENT AUTHORITATIVE UPMXS PROJECT STATE
============================================================

" + currentProjectStateJson + @"

============================================================
REQUIRED OUTPUT FORMAT
============================================================

Create and return a downloadable .json file containing only valid JSON.

Do not return the JSON only as chat text.
Do not wrap the JSON in Markdown code fences.

Use this exact structure:

{
  ""ExchangeVersion"": ""1.0"",

  ""ProjectName"": """",
  ""ProjectPurpose"": """",

  ""CurrentGoal"": """",
  ""CurrentState"": """",
  ""CurrentTask"": """",
  ""NextStep"": """",

  ""ProjectProgress"": {
    ""OverallProgress"": null,
    ""CurrentStage"": """",
    ""Stages"": [
      {
        ""Name"": """",
        ""Progress"": null,
        ""Status"": """"
      }
    ]
  },

  ""CriticalDecisions"": [],
  ""Constraints"": [],
  ""Blockers"": [],

  ""KnowledgeItems"": [
    {
      ""Type"": """",
      ""Name"": """",
      ""Description"": """",
      ""Importance"": ""Critical"",
      ""CustomFields"": {}
    }
  ],

  ""Relationships"": [
    {
      ""SourceName"": """",
      ""TargetName"": """",
      ""RelationshipType"": """"
    }
  ],

  ""SourceAI"": """",
  ""SourceConversationSummary"": """"
}

============================================================
CONTINUATION RULES
============================================================

1. Treat CURRENT AUTHORITATIVE UPMXS PROJECT STATE as the
   existing source of truth.

2. Analyze only meaningful developments that occurred after
   that state.

3. Do not create duplicate KnowledgeItems for information that
   already exists unchanged.

4. If existing knowledge has genuinely changed, return the
   updated item using the same Type and Name whenever possible
   so UPMXS can compare the incoming value with authoritative
   memory.

5. Add a new KnowledgeItem only when genuinely new project
   knowledge has been established.

6. Preserve exact names, identifiers, filenames, version numbers,
   product names, technical values and terminology whenever they
   are already established.

7. Do not change an existing decision simply because another
   wording sounds better.

8. Preserve existing CriticalDecisions unless the continuation
   clearly changes, replaces or invalidates one.

9. Preserve existing Constraints unless the continuation clearly
   adds, changes or removes one.

10. Preserve unresolved Blockers.

11. Remove a blocker from the returned current blocker list only
    when the continuation clearly establishes that it has been
    resolved.

12. CurrentGoal must represent the project's current authoritative
    goal after this continuation.

13. CurrentState must describe where the project stands after the
    latest work.

14. CurrentTask must represent what is actively being worked on now.

15. NextStep must represent the immediate next action.

16. SourceConversationSummary must concisely describe what changed
    during this continuation and how the project reached its new
    current state.

============================================================
KNOWLEDGE RULES
============================================================

17. Prefer standard UPMXS built-in types when relevant:

Character
Story
Page
Asset
Task
Decision

18. Additional project-specific types are allowed, including:

Component
Service
Feature
Bug
Requirement
Competitor
CustomerSegment
ResearchFinding
Agent
Tool
Workflow
Prompt
Risk
Experiment
Setting
Theme
PlotEvent
DevelopmentStage

or another appropriate project-specific type.

19. Importance must be one of:

Critical
Important
Reference

20. Include CustomFields when information does not fit naturally
    into Name or Description.

21. Include relationships only when clearly supported.

22. Prefer these standard relationship types:

Contains
References
Uses
AppearsIn
DependsOn
CreatedFrom
RelatedTo

23. SourceName and TargetName must exactly match the corresponding
    KnowledgeItem names.

24. Do not invent relationships merely to connect the graph.

============================================================
PROJECT PROGRESS RULES
============================================================

25. ProjectProgress is MANDATORY in every continuation response.

26. Always return OverallProgress, CurrentStage and Stages.

27. Existing progress values supplied by UPMXS are authoritative.

28. Do not lower, raise or recalculate an existing progress value
    merely because you would estimate the project differently.

29. Change progress only when the continuation contains clear
    evidence that meaningful project progress occurred.

30. OverallProgress must be an integer from 0 to 100 when the
    project has an established overall percentage.

31. If UPMXS supplied an existing OverallProgress and there is
    insufficient evidence to change it, return exactly the same
    percentage.

32. If OverallProgress is currently null, provide a numeric value
    only when the project information now supports a defensible
    overall percentage.

33. Do not derive OverallProgress by simply averaging stage
    percentages.

34. CurrentStage must always be returned.

35. Preserve existing stages unless the continuation clearly adds,
    completes, renames, replaces or changes a stage.

36. Stage Progress must be between 0 and 100 when known.

37. If an existing stage percentage has not changed, preserve the
    exact existing value.

38. If a stage exists but its percentage remains unsupported,
    return null rather than inventing a percentage.

39. Preserve the project's established stage names whenever possible
    so UPMXS can safely merge progress without creating duplicates.

40. Status may contain values such as:

Complete
Complete / Verified
Working
In Progress
Current Stage
Not Started
Blocked
Verified

or another project-supported status.

41. Progress must never silently move backwards.

42. If genuine regression, failure, reopened work or scope expansion
    requires progress to decrease, explain that reason in
    SourceConversationSummary.

============================================================
FINAL VALIDATION
============================================================

43. Before producing the file, compare the proposed result against
    CURRENT AUTHORITATIVE UPMXS PROJECT STATE.

44. Remove accidental duplicates.

45. Remove unsupported assumptions.

46. Preserve unchanged authoritative values where appropriate.

47. Ensure ProjectProgress is present.

48. Ensure all percentages are within 0 to 100.

49. Ensure the final result is valid JSON.

50. Create the final result as a downloadable .json file.

51. The downloaded file must contain JSON only.

52. Do not wrap the JSON in Markdown code fences.";
}
    /// <summary>
    /// Overload for callers without a project type. It delegates with General, which has no arm of
    /// its own in GetProjectTypeGuidance and so receives the default General / Let AI Decide
    /// guidance.
    /// </summary>
    public static string BuildProjectKnowledgePrompt()
    {
     return BuildProjectKnowledgePrompt(
        UpmxProjectType.General);
      }
    /// <summary>
    /// Maps a project type to the guidance paragraph inserted into the first-export prompt. Seven
    /// types have their own text listing suggested knowledge types, and four of them (book,
    /// software, startup, product) also name typical stages. Every other value falls to the discard
    /// arm, including General and any undefined enum value cast from an integer, so the switch
    /// never throws. Example: SoftwareProgramming yields the Software &amp; Programming list with
    /// Architecture through Release as stages. General yields the instruction to infer the
    /// structure from the source.
    /// </summary>
    private static string GetProjectTypeGuidance(
    UpmxProjectType projectType)
{
    // Only BuildProjectKnowledgePrompt uses this text. The continuation and extraction prompts
    // carry no type guidance, so the type chosen for the first export is not restated in later
    // prompts.
    return projectType switch
    {
        UpmxProjectType.BookPublishing =>
@"Book & Publishing

Prefer these types when appropriate:
Character
Story
Page
Asset
Task
Decision

Additional useful types may include:
Setting
Theme
PlotEvent
PlotSequence
NarrativeStyle
Research
PublishingRequirement

For progress, use real book stages only when supported,
such as Outline, Drafting, Editing, Illustration,
Formatting or Publishing.",

        UpmxProjectType.SoftwareProgramming =>
@"Software & Programming

Useful types may include:
Component
Service
Feature
Bug
Requirement
Dependency
API
Module
Task
Decision

For progress, preserve real development stages when
available, such as Architecture, Implementation,
Testing, Packaging or Release.",

        UpmxProjectType.StartupBusiness =>
@"Startup & Business

Useful types may include:
Competitor
CustomerSegment
MarketFinding
BusinessModel
Risk
Requirement
Task
Decision

For progress, preserve source-defined phases such as
Research, Validation, MVP, Launch or Growth.",

        UpmxProjectType.AIAgents =>
@"AI Agents

Useful types may include:
Agent
Tool
Workflow
Prompt
Requirement
Dependency
Task
Decision

Preserve actual build or deployment stages when provided.",

        UpmxProjectType.Research =>
@"Research

Useful types may include:
ResearchQuestion
Finding
Source
Experiment
Evidence
Risk
Task
Decision

Preserve research phases only when supported by the source.",

        UpmxProjectType.Marketing =>
@"Marketing

Useful types may include:
Audience
Campaign
Channel
Asset
Metric
ResearchFinding
Task
Decision

Preserve campaign phases and progress only when explicitly
or clearly established.",

        UpmxProjectType.ProductDevelopment =>
@"Product Development

Useful types may include:
Requirement
Feature
UserNeed
Prototype
Risk
Asset
Task
Decision

Preserve source-defined product stages such as Discovery,
Design, Prototype, Testing or Launch.",

        _ =>
@"General / Let AI Decide

Infer the most useful project-specific knowledge structure
from the source material.

Do not force the project into a predefined category.

If the source contains stages, milestones, phases or explicit
progress information, preserve them in ProjectProgress."
    };
}
    /// <summary>
    /// Produces the end-of-session extraction prompt. It takes no arguments and embeds no state,
    /// telling the AI that the authoritative state was supplied earlier in the same conversation by
    /// a continuation prompt. It is therefore only meaningful in a conversation that already
    /// received BuildContinuationPrompt's text. The reply is to keep project-level fields current
    /// and return only new or meaningfully changed KnowledgeItems and Relationships. It must always
    /// include ProjectProgress, preserving existing percentages unless the session shows a change.
    /// </summary>
    public static string BuildContinuationExtractionPrompt()
    {
        // Its schema is identical to the other two prompts. Its type list adds Dependency, API and
        // Module to the continuation prompt's list. Each of the three literals carries its own
        // copy of the schema, so a schema change has to be made in all three or the prompts will
        // ask for different shapes.
        return @"You are finishing a UPMXS project continuation session
(Universal Project Memory Exchange System).

Earlier in this conversation, UPMXS supplied the authoritative
project state through a Continuation Prompt.

Since then, additional project work has been completed in this
conversation.

Your task is now to extract the relevant project knowledge created,
changed, resolved, completed, discovered or decided during this
continuation session and prepare it for import back into UPMXS.

IMPORTANT:

Use the authoritative UPMXS project state supplied earlier in this
conversation as the baseline.

Do not recreate the project from scratch.

Do not rewrite unchanged knowledge merely because you would phrase it
differently.

Do not invent information.

Return the updated project-level context using the standard UPMXS
Exchange JSON schema below.

For KnowledgeItems and Relationships, return only items that are
new or meaningfully changed during this continuation session.
Do not repeat unchanged knowledge merely to recreate the full project.

Create and return a downloadable .json file containing valid JSON only.

Do not return the JSON only as chat text.
Do not wrap the JSON in Markdown code fences.

Use this structure:

{
  ""ExchangeVersion"": ""1.0"",

  ""ProjectName"": """",
  ""ProjectPurpose"": """",

  ""CurrentGoal"": """",
  ""CurrentState"": """",
  ""CurrentTask"": """",
  ""NextStep"": """",

  ""ProjectProgress"": {
    ""OverallProgress"": null,
    ""CurrentStage"": """",
    ""Stages"": [
      {
        ""Name"": """",
        ""Progress"": null,
        ""Status"": """"
      }
    ]
  },

  ""CriticalDecisions"": [],
  ""Constraints"": [],
  ""Blockers"": [],

  ""KnowledgeItems"": [
    {
      ""Type"": """",
      ""Name"": """",
      ""Description"": """",
      ""Importance"": ""Critical"",
      ""CustomFields"": {}
    }
  ],

  ""Relationships"": [
    {
      ""SourceName"": """",
      ""TargetName"": """",
      ""RelationshipType"": """"
    }
  ],

  ""SourceAI"": """",
  ""SourceConversationSummary"": """"
}

CONTINUATION EXTRACTION RULES:

1. Use the authoritative UPMXS state supplied earlier in this
   conversation as the baseline.

2. Focus on meaningful developments from this continuation session.

3. Preserve unchanged authoritative project-level values when they
   remain current.

4. Do not duplicate unchanged KnowledgeItems.

5. If an existing KnowledgeItem changed, return it using the same
   Type and Name whenever possible so UPMXS can compare it safely.

6. Add new KnowledgeItems only for genuinely new project knowledge.

7. Preserve exact names, filenames, IDs, versions, product names,
   technical values and terminology.

8. Preserve existing CriticalDecisions unless this continuation
   clearly changed or replaced them.

9. Add newly established critical decisions.

10. Preserve existing Constraints unless changed or removed.

11. Add newly discovered constraints.

12. Preserve unresolved Blockers.

13. Remove a blocker only when this continuation clearly resolved it.

14. CurrentGoal must reflect the project's current goal at the end
    of this continuation.

15. CurrentState must describe where the project stands now.

16. CurrentTask must describe the active task at the end of the
    continuation.

17. NextStep must identify the immediate next action.

18. SourceConversationSummary must summarize only the meaningful
    work completed, decisions made, problems discovered or resolved,
    progress achieved, and the resulting end-of-session state during
    this continuation.

PROJECT PROGRESS RULES:

19. ProjectProgress is mandatory.

20. Always return:
    OverallProgress
    CurrentStage
    Stages

21. Preserve existing progress values unless this continuation
    provides clear evidence that they changed.

22. Do not recalculate progress merely because you would estimate
    it differently.

23. OverallProgress must be an integer from 0 to 100 when supported.

24. If OverallProgress was previously null, only provide a numeric
    percentage when the project state now supports a defensible value.

25. Do not derive OverallProgress by simply averaging stage values.

26. Preserve existing stage names whenever possible.

27. Stage Progress must be between 0 and 100 when known.

28. If a stage percentage remains unknown, return null.

29. Change a stage percentage only when supported by work completed
    during this continuation.

30. Do not silently reduce project progress.

31. If genuine regression, failed validation, reopened work or scope
    expansion requires a lower percentage, explain why in
    SourceConversationSummary.

KNOWLEDGE RULES:

32. Prefer standard UPMXS types when relevant:

Character
Story
Page
Asset
Task
Decision

33. Additional project-specific types may include:

Component
Service
Feature
Bug
Requirement
Dependency
API
Module
Competitor
CustomerSegment
ResearchFinding
Agent
Tool
Workflow
Prompt
Risk
Experiment
Setting
Theme
PlotEvent
DevelopmentStage

or another appropriate type.

34. Importance must be one of:

Critical
Important
Reference

35. Use CustomFields for useful structured information that does
    not naturally fit Name or Description.

36. Include relationships only when they are clearly supported.

37. Prefer these UPMXS relationship types:

Contains
References
Uses
AppearsIn
DependsOn
CreatedFrom
RelatedTo

38. SourceName and TargetName must exactly match the related
    KnowledgeItem names.

39. Do not invent relationships merely to connect the graph.

FINAL VALIDATION:

40. Compare the result against the authoritative UPMXS state that
    was supplied earlier in this conversation.

41. Remove accidental duplicates.

42. Remove unsupported assumptions.

43. Preserve unchanged authoritative information where appropriate.

44. Ensure ProjectProgress is present.

45. Ensure all percentages are between 0 and 100.

46. Ensure the file contains valid JSON only.

47. Create the result as a downloadable .json file.

48. Do not wrap the JSON in Markdown code fences.";
    }
}
