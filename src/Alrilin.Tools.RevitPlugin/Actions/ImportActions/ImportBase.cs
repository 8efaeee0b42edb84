/*
 * Brings the prefixed pipe and flexible pipe types from an opened template document into the
 * active Revit project. On request, it also moves existing pipes, pipe fittings and plumbing
 * fixtures onto the newer types. ImportPipeTypes drives the order of work. It first renames legacy
 * type names in their own committed transaction, then asks the user whether types already present
 * should be replaced, and only then opens the import transaction. Copies whose names collide
 * arrive with Suffix appended. If the user agreed, instances switch to those copies, the older
 * types are deleted and the copies take back the plain name. The template document is only read
 * and is not closed here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Serilog;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    /// <summary>
    /// Derived commands supply both documents; the class keeps no per-call state, only the constant
    /// suffix and the two static rename maps.
    /// </summary>
    public abstract class ImportBase : ActionBase
    {
        /// <summary>
        /// Name tail that marks a copied type whose name already existed in the project; the update
        /// steps look for name + Suffix and strip it again with WithoutSuffix.
        /// </summary>
        protected const string Suffix = " 2";

        protected void ImportPipeTypes(Document activeDocument, Document templateDocument)
        {
            // Runs and commits before the import, so project types with legacy names already carry
            // their current names when they are compared against the template and when the copies
            // arrive.
            RenamePipeTypes(activeDocument);
            // The dialog appears before the import transaction starts; answering No still imports
            // the types but leaves existing pipes and fittings on their old types.
            var updateExistingPipes = CheckUpdateExistingPipes(activeDocument, templateDocument);
            using (var transaction = new Transaction(activeDocument))
            {
                transaction.Start(GetText("ImportAlrilinPipeTypes", templateDocument.Title));
                var failureOptions = transaction.GetFailureHandlingOptions();

                // If no options object is returned, the import proceeds with default failure
                // handling.
                if (failureOptions != null)
                {
                    failureOptions.SetFailuresPreprocessor(new WarningSuppressor());
                    transaction.SetFailureHandlingOptions(failureOptions);
                }

                // Both copies run inside this single transaction, so an exception thrown before
                // Commit leaves neither set of types in the project.
                ImportTypes<PipeType>(templateDocument, activeDocument, updateExistingPipes, p => p.Name.StartsWith(Constants.RNPrefix));
                ImportTypes<FlexPipeType>(templateDocument, activeDocument, updateExistingPipes, p => p.Name.StartsWith(Constants.RNPrefix));

                // This method copies no families; it only reconciles prefixed fitting and fixture
                // types already present in the project.
                if (updateExistingPipes)
                    UpdateExistingFamilies(activeDocument);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Starts and commits its own transaction, so the caller must not have another transaction
        /// open on the same document.
        /// </summary>
        protected void RenamePipeTypes(Document document)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(GetText("RenamePipeTypes"));
                RenamePipeType<PipeType>(document, _oldNewPipeType);
                RenamePipeType<FlexPipeType>(document, _oldNewFlexPipeType);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns true only when at least one prefixed template type already has a project
        /// counterpart and the user clicks Yes; with no matches no dialog is shown.
        /// </summary>
        private bool CheckUpdateExistingPipes(Document activeDocument, Document templateDocument)
        {
            var existingPipeTypes = ExistingPipeTypePresentInProject<PipeType>(activeDocument, templateDocument);
            existingPipeTypes.AddRange(ExistingPipeTypePresentInProject<FlexPipeType>(activeDocument, templateDocument));
            if (!existingPipeTypes.Any())
                return false;

            var message = string.Join(", ", existingPipeTypes);
            var taskDialog = new TaskDialog(GetText("UpdateData"))
            {
                MainContent = GetText("UpdateDataRequestImportMode", message, Environment.NewLine),
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes
            };

            return taskDialog.Show() == TaskDialogResult.Yes;
        }

        /// <summary>
        /// Lists project types of T whose name is a leading part of some prefixed template type
        /// name, e.g. project type "RN A" matches template "RN A" and also "RN AB". A Revit
        /// ArgumentNullException during collection yields an empty list, which callers read as
        /// nothing to update.
        /// </summary>
        protected List<string> ExistingPipeTypePresentInProject<T>(Document activeDocument, Document templateDocument)
            where T : MEPCurveType
        {
            try
            {
                var pipeTypesInTemplate = new FilteredElementCollector(templateDocument)
                    .OfClass(typeof(T))
                    .Where(t => t.Name.StartsWith(Constants.RNPrefix))
                    .Cast<T>()
                    .ToList();

                var existingPipeTypes = new FilteredElementCollector(activeDocument)
                    .OfClass(typeof(T))
                    .Where(e => pipeTypesInTemplate.Any(n => n.Name.StartsWith(e.Name)))
                    .Select(n => n.Name)
                    .ToList();

                return existingPipeTypes;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Failures-processing handler: deletes and logs each warning, but at the first failure of
        /// any other severity it requests a rollback and stops; if only warnings were present,
        /// processing continues.
        /// </summary>
        protected void SuppressWarnings(object sender, FailuresProcessingEventArgs e)
        {
            var accessor = e.GetFailuresAccessor();

            var failures = accessor.GetFailureMessages();
            foreach (var failure in failures)
            {
                if (failure.GetSeverity() == FailureSeverity.Warning)
                {
                    var failureText = failure.GetDescriptionText();
                    Log.Information("Suppress warning while importing data: " + failureText);
                    accessor.DeleteWarning(failure);
                    continue;
                }

                e.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
                var failText = failure.GetDescriptionText();
                Log.Warning("Error while importing data: " + failText);
                return;
            }

            e.SetProcessingResult(FailureProcessingResult.Continue);
        }

        /// <summary>
        /// Renames each type of T whose prefixed name is an exact, case-sensitive key in the map;
        /// types without a key keep their name. The list is built before renaming, and the caller
        /// must have a transaction open, as RenamePipeTypes does.
        /// </summary>
        private static void RenamePipeType<T>(Document document, Dictionary<string, string> mapping)
            where T : ElementType
        {
            new FilteredElementCollector(document)
                .OfClass(typeof(T))
                .Where(p => p.Name.StartsWith(Constants.RNPrefix))
                .Cast<T>()
                .ToList()
                .ForEach(t =>
                {
                    if (mapping.ContainsKey(t.Name))
                        t.Name = mapping[t.Name];
                });
        }

        /// <summary>
        /// Copies every template element of T accepted by predicate in one CopyElements call and
        /// keeps their template names for the update step; with no matches nothing is copied and no
        /// update runs.
        /// </summary>
        private static void ImportTypes<T>(Document templateDocument, Document activeDocument, bool updateExistingPipes, Func<Element, bool> predicate)
        {
            ICollection<ElementId> copyIds;
            var importedTypes = new List<string>();
            using (var pipeElements = new FilteredElementCollector(templateDocument)
                       .OfClass(typeof(T)))
            {
                copyIds = new Collection<ElementId>();

                pipeElements
                    .Where(predicate)
                    .ToList()
                    .ForEach(e =>
                    {
                        copyIds.Add(e.Id);
                        importedTypes.Add(e.Name);
                    });
            }

            if (copyIds.Count() < 1)
                return;

            // No duplicate type handler is set, so a type whose name is already in the project
            // arrives with the " 2" suffix for the update below.
            var copyOptions = new CopyPasteOptions();
            ElementTransformUtils.CopyElements(templateDocument, copyIds, activeDocument, Transform.Identity, copyOptions);

            if (!updateExistingPipes)
                return;

            // The instance class is picked from T: PipeType pairs with Pipe and FlexPipeType with
            // FlexPipe; any other T throws, after the copy has already happened.
            if (typeof(T) == typeof(PipeType))
            {
                UpdateExistingPipes<Pipe, PipeType>(activeDocument, importedTypes);
            }
            else if (typeof(T) == typeof(FlexPipeType))
            {
                UpdateExistingPipes<FlexPipe, FlexPipeType>(activeDocument, importedTypes);
            }
            else
                throw new NotImplementedException($"Type {typeof(T)} is not yet implemented.");
        }

        private static void UpdateExistingPipes<I, T>(Document activeDocument, List<string> importedTypes)
            where I : MEPCurve
            where T : ElementType
        {
            // Pipes are matched by their element Name against the imported names; a pipe with no
            // suffixed type of that name is left unchanged.
            foreach (var pipe in new FilteredElementCollector(activeDocument)
                       .OfClass(typeof(I))
                       .Where(e => importedTypes.Contains(e.Name))
                       .Cast<I>()
                       .ToList())
            {
                if (new FilteredElementCollector(activeDocument)
                        .OfClass(typeof(T))
                        .FirstOrDefault(x => x.Name == pipe.Name + Suffix) is T newPipeType)
                {
                    pipe.ChangeTypeId(newPipeType.Id);
                }
            }

            // Candidates are types whose name is a leading part of an imported name, which takes
            // in the original unsuffixed types.
            var oldPipeTypes = new FilteredElementCollector(activeDocument)
                .OfClass(typeof(T))
                .Where(e => importedTypes.Any(n => n.StartsWith(e.Name)))
                .Cast<T>()
                .ToList();

            var renameTypes = new List<T>();
            foreach (var pipeTypeToDelete in oldPipeTypes)
            {
                // An old type is deleted only when its suffixed copy exists and Revit reports it
                // deletable; otherwise both stay and the copy keeps its suffix.
                if (new FilteredElementCollector(activeDocument)
                        .OfClass(typeof(T))
                        .FirstOrDefault(x => x.Name == pipeTypeToDelete.Name + Suffix) is T newPipeType && pipeTypeToDelete.CanBeDeleted)
                {
                    activeDocument.Delete(pipeTypeToDelete.Id);

                    renameTypes.Add(newPipeType);
                }
            }

            // Renaming waits until all deletions are done, so the unsuffixed name is free.
            foreach (var t in renameTypes)
                t.Name = WithoutSuffix(t.Name);
        }

        /// <summary>
        /// Reconciles prefixed pipe fitting and plumbing fixture family types the same way as
        /// pipes, but matches on family name plus type name.
        /// </summary>
        private static void UpdateExistingFamilies(Document activeDocument)
        {
            var filterList = new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting),
                new ElementCategoryFilter(BuiltInCategory.OST_PlumbingFixtures)
            };

            // Collected once, before any change, and reused for the instance swap and the grouping
            // below; it holds both plain and suffixed types.
            var newTypes = new FilteredElementCollector(activeDocument)
                .WherePasses(new LogicalOrFilter(filterList))
                .OfType<FamilySymbol>()
                .Where(t => t.FamilyName.StartsWith(Constants.RNPrefix)).ToList();

            var instances = new FilteredElementCollector(activeDocument)
                .WherePasses(new LogicalOrFilter(filterList))
                .OfType<FamilyInstance>()
                .ToList();

            foreach (var instance in instances)
            {
                ElementId typeId = null;
                // Instances whose type id cannot be read, or that have no valid type, are skipped
                // rather than stopping the update.
                try
                {
                    typeId = instance.GetTypeId();
                }
                catch (Exception)
                {
                    continue;
                }

                if (typeId == null || typeId == ElementId.InvalidElementId)
                    continue;
                var elementType = activeDocument.GetElement(typeId) as ElementType;
                if (elementType is null)
                    continue;
                // Example: an instance of type "T" in family "RN F" moves to "T 2" of the same
                // family if that type exists. Instances are moved before any type is deleted
                // below.
                if (newTypes.FirstOrDefault(t => t.FamilyName == elementType.FamilyName && t.Name == elementType.Name + Suffix) is { } currentType)
                    instance.ChangeTypeId(currentType.Id);
            }

            // Within each family, types are grouped by name without the suffix; only groups with
            // more than one type lose their unsuffixed members, so "T" is deleted when "T 2"
            // exists, while a lone "T" survives.
            foreach (var gr in newTypes.GroupBy(t => t.FamilyName))
            {
                gr.GroupBy(g => WithoutSuffix(g.Name)).ToList()
                    .ForEach(g =>
                    {
                        if (g.Count() > 1)
                            g.Where(t => !t.Name.EndsWith(Suffix)).ToList()
                                .ForEach(t => { activeDocument.Delete(t.Id); });
                    });
            }

            // A fresh collector runs after the deletions, and every remaining prefixed type ending
            // in the suffix takes back its plain name, which is now free.
            new FilteredElementCollector(activeDocument)
                .WherePasses(new LogicalOrFilter(filterList))
                .OfType<FamilySymbol>()
                .Where(t => t.FamilyName.StartsWith(Constants.RNPrefix) && t.Name.EndsWith(Suffix)).ToList()
                .ForEach(t => t.Name = WithoutSuffix(t.Name));
        }

        /// <summary>
        /// Strips only the trailing " 2", so "RN 22 X 2" becomes "RN 22 X".
        /// </summary>
        private static string WithoutSuffix(string name)
        {
            return name.EndsWith(Suffix) ? name.Substring(0, name.Length - Suffix.Length) : name;
        }

        /// <summary>
        /// Maps legacy names to current names for PipeType; RenamePipeTypes applies it before the
        /// import so older projects line up with the template.
        /// </summary>
        private static readonly Dictionary<string, string> _oldNewPipeType = new Dictionary<string, string>
        {
            {"RN Optifitt press", "RN Optifitt-Press"},
            {"RN Optifitt Serra 1.4404", "RN Optifitt-Serra 1.4404"},
            {"RN Flowpress PE-Xc", "RN 87153 Optiflex-Flowpress PE-Xc"},
            {"RN Optipress Aquaplus 1.4520", "RN 81081 Optipress-Aquaplus 1.4520"},
            {"RN Optipress Aquaplus 1.4521", "RN 81082 Optipress-Aquaplus 1.4521"},
            {"RN Optipress gaz 1.4401", "RN 81080 Optipress-Gaz 1.4401"},
            {"RN Optipress therm 1.0034", "RN 55080 Optipress-Therm 1.0034"}
        };

        /// <summary>
        /// The same mapping for FlexPipeType; a key may also appear in the pipe map with a
        /// different target, since each map applies only to its own class.
        /// </summary>
        private static readonly Dictionary<string, string> _oldNewFlexPipeType = new Dictionary<string, string>
        {
            {"RN Flowpress Pb", "RN 87143 Optiflex-Flowpress PB"},
            {"RN Flowpress PE-Xc", "RN 87133 Optiflex-Flowpress PE-Xc"},
            {"RN Optiflex PB", "RN 87143 Optiflex-Profix PB"},
            {"RN Optiflex PE-RT", "RN 87123 Optiflex-Profix PE-RT"},
            {"RN Optiflex PE-Xc", "RN 87133 Optiflex-Profix PE-Xc"}
        };
    }
}
