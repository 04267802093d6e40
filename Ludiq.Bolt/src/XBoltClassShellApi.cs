namespace Ludiq.Bolt
{
	public static class XBoltClassShellApi
	{
		/// <summary>
		/// Invokes an exposed method and returns void.
		/// </summary>
		/// <param name="api">The class shell.</param>
		/// <param name="member">The ID of the exposed method.</param>
		/// <param name="args">The arguments to pass to the method.</param>
		/// <exception cref="InvalidOperationException">
		/// The target is null when calling dynamic machine API.
		/// </exception>
		public static void Invoke(this IBoltClassShellApi api, BoltApiMemberIdentifier member, params object[] args)
		{
			// The return value is discarded, and object as the result type lets this work for any
			// exposed method.
			api.Invoke<object>(member, args);
		}
	}
}
