using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Exceptions;
using System.ServiceModel;
using TorveNor.Design.Properties.Attributes;
using LogicalOperator = TorveNor.Data.ORMapper.LogicalOperator;

