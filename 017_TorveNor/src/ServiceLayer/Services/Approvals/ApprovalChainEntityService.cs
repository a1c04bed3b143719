/*
 * Supports approval-chain editing. It checks level-rule requests, creates the per-level rule for a
 * chain being edited, renders a rule as readable text, and registers or resolves
 * ApprovalChainEntityDto instances as editing contexts. Each instance method that takes an
 * AbstractUserContext delegates to a static counterpart that does not use the context. Instance
 * resolves the registered IApprovalChainEntityService, falling back to a new instance. Initialize
 * calls Upgrade on every stored chain.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using System;
    using System.Collections.Generic;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;

    [AutoRegisterService("ApprovalChainEntityService", typeof(IApprovalChainEntityService))]
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class ApprovalChainEntityService : BaseEntityService<ApprovalChainEntity>, IApprovalChainEntityService
    {
        public static IApprovalChainEntityService Instance => ServicesHolder
            .GetService<IApprovalChainEntityService>(() => new ApprovalChainEntityService());

        /// <inheritdoc />
        public string CreateLevelRule(AbstractUserContext userContext, CreateLevelRuleDto dto)
        {
            // All three inputs are checked before any lookup. Path is required, although nothing
            // below reads it.
            if (string.IsNullOrWhiteSpace(dto.EditingContext))
            {
                throw new LoggedException("EditingContext cannot be empty");
            }

            if (ArrayUtilities.IsEmpty(dto.Path))
            {
                throw new LoggedException("Path cannot be empty");
            }

            if (string.IsNullOrWhiteSpace(dto.LevelId))
            {
                throw new LoggedException("LevelId cannot be empty");
            }

            // Only a reflection context whose target is an ApprovalChainEntity with a non-empty
            // name goes on to create the rule. Any other result falls through to the exception at
            // the end.
            if (ContextProviderRegistration.Get(dto.EditingContext, false) is ReflectionContextProvider context)
            {
                if (context.Target is ApprovalChainEntity entity && !string.IsNullOrEmpty(entity.EntityName))
                {
                    // The rule id becomes "<chain id>.<level id>". The rule is created only when
                    // absent, so repeated calls for one level return the same id.
                    return ApprovalData.CreateApprovalRule(
                        dto.FolderId,
                        entity.ApprovalChainEntityID,
                        entity.EntityName,
                        dto.LevelId,
                        dto.Level);
                }
            }

            throw new LoggedException("ApprovalChainEntity is not found for editing context " + dto.EditingContext);
        }

        /// <inheritdoc />
        public string GetRuleAsText(AbstractUserContext userContext, string ruleId)
        {
            return GetRuleAsText(ruleId);
        }

        public static string GetRuleAsText(string ruleId)
        {
            // A blank rule id means the level has no condition, and it is shown as "Always".
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                return "Always";
            }

            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

            ElementRegistration elementRegistration = orm.Fetch(ruleId);
            // The stored registration is turned into a Rule object, which then renders its own
            // text.
            Rule rule = elementRegistration.CreateObject<Rule>();
            
            return rule.GetRuleText("", true, new Dictionary<string, string>());
        }

        /// <inheritdoc />
        public string CreateContextForDto(AbstractUserContext userContext, ApprovalChainEntityDto dto)
        {
            return CreateContextForDto(dto);
        }

        /// <inheritdoc />
        public ApprovalChainEntityDto GetFromContext(AbstractUserContext userContext, string editingContextId)
        {
            return GetFromContext(editingContextId);
        }

        public void Initialize()
        {
            // Fetches every stored chain and calls Upgrade on each one in turn.
            foreach (var approvalChainEntity in this.orm.Fetch())
            {
                approvalChainEntity.Upgrade();
            }
        }

        private static readonly Log log = new Log("Service Layer");

        public static ApprovalChainEntityDto GetFromContext(string editingContextId)
        {
            // An empty id is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(editingContextId))
            {
                throw new ArgumentNullException(nameof(editingContextId));
            }

            ReflectionContextProvider context =
                ContextProviderRegistration.Get(editingContextId) as ReflectionContextProvider;

            // Returns null when the context's target is not an ApprovalChainEntityDto.
            return context.Target as ApprovalChainEntityDto;
        }


        public static string CreateContextForDto(ApprovalChainEntityDto dto)
        {
            if (dto == null)
            {
                throw new EntityNotFoundException("ApprovalChainEntityDto cannot be null");
            }

            // Because the id getter generates a GUID when the field is null, this check fails only
            // for an explicitly set empty string.
            if (string.IsNullOrEmpty(dto.ApprovalChainEntityID))
            {
                throw new EntityNotFoundException("ApprovalChainEntityID cannot be null");
            }

            // Registers the DTO as the context target and returns the new context id, which
            // GetFromContext later resolves back to the DTO.
            return ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(dto));
        }
    }
}
