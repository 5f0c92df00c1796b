namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Role of a user: a plain member, a project owner (porteur de projet) or an administrator.
    /// </summary>
    public enum Role
    {
        User,
        PorteurProjet,
        Admin
    }
}
