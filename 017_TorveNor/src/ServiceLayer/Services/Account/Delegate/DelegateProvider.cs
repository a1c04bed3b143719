using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using TorveNor.Design.Properties.Attributes;

