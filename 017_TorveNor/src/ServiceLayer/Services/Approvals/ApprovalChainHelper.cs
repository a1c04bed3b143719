/*
 * Extension methods that turn an ApprovalChainEntityDto into a new ApprovalChainEntity or copy it
 * onto an existing one. Values go through the entity's property setters, so change notifications
 * and chain reserialization happen as for any other edit.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Approvals;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    public static class ApprovalChainHelper
    {
        public static ApprovalChainEntity ToEntity(this ApprovalChainEntityDto dto)
        {
            ApprovalChainEntity entity = new ApprovalChainEntity();
            FillEntity(dto, entity);
            return entity;
        }

        public static ApprovalChainEntity FillEntity(this ApprovalChainEntityDto dto, ApprovalChainEntity entity)
        {
            entity.AllowExpiration = dto.AllowExpiration;
            entity.AllowRules = dto.AllowRules;
            entity.ApprovalChainEntityID = dto.ApprovalChainEntityID;
            // Descriptions are set before levels; with nothing stored, the descriptions setter
            // creates a one-level default, and the later Levels assignment then replaces it with
            // the DTO's levels.
            entity.DataDescriptions = dto.DataDescriptions;
            entity.EntityDescription = dto.EntityDescription;
            entity.EntityName = dto.EntityName;
            entity.HideDataDesctiptions = dto.HideDataDesctiptions;
            entity.HideName = dto.HideName;
            entity.Levels = dto.Levels;
            // IsExistsInDb is not copied, since the entity computes it from the database.
            return entity;
        }
    }
}
