using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Account.Data;
using TorveNor.Exceptions;
using System.ServiceModel;
using TorveNor.Design.Properties.Attributes;
using LogicalOperator = TorveNor.Data.ORMapper.LogicalOperator;

namespace TorveNor.ServiceLayer.Services.Account.Delegate
{
}
