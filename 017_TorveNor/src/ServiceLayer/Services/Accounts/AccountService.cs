using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class AccountService
    {
    }
}
