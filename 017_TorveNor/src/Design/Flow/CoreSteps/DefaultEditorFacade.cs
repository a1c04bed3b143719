using System;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Backs the simple ("default") editor of a step: a context over a small facade object that
    /// shows only the settings most users change, with the step's full editing context available
    /// on demand. The full context is only built when asked for, because building it needs the
    /// step to be in a flow edit session.
    /// </summary>
    public sealed class DefaultEditorFacade
    {
        private readonly Func<IContextProvider> createFullContext;
        private string contextId;

        public DefaultEditorFacade(Func<IContextProvider> createFullContext, object facade)
        {
            this.createFullContext = createFullContext ?? throw new ArgumentNullException(nameof(createFullContext));
            Facade = facade ?? throw new ArgumentNullException(nameof(facade));
        }

        /// <summary>The object whose properties the default editor shows.</summary>
        public object Facade { get; }

        /// <summary>
        /// Registers the context over the facade the first time and returns its id; later calls
        /// return the same id.
        /// </summary>
        public string GetContextId()
        {
            if (contextId == null)
                contextId = ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(Facade));
            return contextId;
        }

        /// <summary>
        /// Builds and registers the step's full editing context and returns its id, or null when
        /// the step has none (it is not in a flow edit session).
        /// </summary>
        public string GetFullContextId()
        {
            IContextProvider full = createFullContext();
            return full == null ? null : ContextProviderRegistration.RegisterContext(full);
        }
    }
}
