// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Started,
        Committed
    }

    public enum FailureSeverity
    {
        None,
        Warning,
        Error
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithRollBack
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        private readonly string _description;

        public FailureMessageAccessor(FailureSeverity severity, string description)
        {
            _severity = severity;
            _description = description;
        }

        public FailureSeverity GetSeverity() => _severity;

        public string GetDescriptionText() => _description;
    }

    /// <summary>
    /// The failures that a transaction raised.
    /// </summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            _messages = messages.ToList();
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            _messages.Remove(failure);
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }
    }

    /// <summary>
    /// Changes to the in-memory model take effect at once; the transaction only keeps its failure
    /// handling options.
    /// </summary>
    public class Transaction : IDisposable
    {
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();

        public Transaction(Document document)
        {
        }

        public Transaction(Document document, string name)
        {
        }

        /// <summary>
        /// This stub always reports Started, while Revit throws when another transaction is already
        /// open or the document cannot be modified.
        /// </summary>
        public TransactionStatus Start() => TransactionStatus.Started;

        public TransactionStatus Start(string name) => TransactionStatus.Started;

        /// <summary>
        /// This stub always reports Committed and never runs the failures preprocessor, while Revit
        /// processes failures at commit and may roll back.
        /// </summary>
        public TransactionStatus Commit() => TransactionStatus.Committed;

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureHandlingOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            _failureHandlingOptions = options;
        }

        /// <summary>
        /// This stub does nothing, so changes stay, while Revit rolls back a transaction that is
        /// disposed without a commit.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CopyPasteOptions
    {
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Copies the elements into the destination document. A copied element whose name already
        /// stands there for the same kind of element arrives as "Name 2".
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            if (!elementsToCopy.Any())
            {
                throw new Exceptions.ArgumentException("The collection of elements to copy is empty.");
            }

            var copied = new List<ElementId>();
            foreach (var id in elementsToCopy)
            {
                var copy = sourceDocument.GetElement(id).Copy();
                var name = copy.Name;
                for (var number = 2; destinationDocument.Elements.Any(e => e.GetType() == copy.GetType() && e.Name == name); number++)
                {
                    name = copy.Name + " " + number;
                }

                copy.Name = name;
                destinationDocument.Add(copy);
                copied.Add(copy.Id);
            }

            return copied;
        }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor _failuresAccessor;

        public FailuresProcessingEventArgs(FailuresAccessor failuresAccessor)
        {
            _failuresAccessor = failuresAccessor;
        }

        public FailureProcessingResult ProcessingResult { get; private set; }

        public FailuresAccessor GetFailuresAccessor() => _failuresAccessor;

        public void SetProcessingResult(FailureProcessingResult result)
        {
            ProcessingResult = result;
        }
    }
}
