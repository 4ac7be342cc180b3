/*
 * The users known to the host, for choosing whose rating (POPM e-mail) to read and write. A user's
 * Mappings are further e-mails whose ratings count as that user's.
 */
using System.Collections.Generic;

namespace ZalreLia.Abstractions.Interfaces;

public interface IImUser
{
    string UserName { get; }
    List<string> Mappings { get; }
}

public interface IUserManager
{
    IImUser GetUserById(int userId);

    /// <summary>
    /// A negative index means the user is unknown.
    /// </summary>
    int GetUserIndexByUserId(int userId);

    IImUser GetUserByIndex(int index);
    IImUser GetDefaultUser();
}
