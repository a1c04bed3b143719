/*
 * Persists a named script as a folder entity, storing its id and code through the ORM. Its
 * compiled assembly and compile error come from a CompilerHelper that each accessor calls first.
 * Compilation therefore happens on demand and is repeated only after ScriptCode changes.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor;
using System.Reflection;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace Scripting
{
    [Exportable]
    [ORMEntity()]
    public class ScriptStorage : AbstractFolderEntity, IValidationSource
    {
        [PropertyHiddenAttribute()]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Step ids are built as "SCRIPT:" plus this value, and steps find the script again by it.
        /// </summary>
        [ORMPrimaryKeyField()] private string id;

        [PropertyClassificationAttribute("Script")]
        [LongTextPropertyEditor(250)]
        public string ScriptCode
        {
            get { return script; }
            set { script = value; }
        }
        [ORMField(typeof(TextFieldConverter))] private string script;

        /// <summary>
        /// This field carries no ORM attribute; the compiled assembly and error are kept only on
        /// this instance.
        /// </summary>
        CompilerHelper h = new CompilerHelper();

        public virtual ValidationIssue[] GetValidationIssues()
        {
            h.CompileCode(this.ScriptCode);
            if (h.error != null)
            {
                return new ValidationIssue[] {
                    new ValidationIssue(this, h.error, "", BreakLevel.Warning, "ScriptCode")
                };
            }
            return null;
        }

        /// <summary>
        /// Returns null when the code does not compile; GetError then holds the message.
        /// </summary>
        public virtual Assembly GetAssembly()
        {
            h.CompileCode(this.ScriptCode);
            return h.assembly;
        }

        public virtual string GetError()
        {
            h.CompileCode(this.ScriptCode);
            return h.error;
        }
    }
}
