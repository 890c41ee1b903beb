using System.Runtime.CompilerServices;

// The tests reach the classes the Daemon creates, most of which are internal.
[assembly: InternalsVisibleTo("Velvenor.ZenveVik.Tests")]
