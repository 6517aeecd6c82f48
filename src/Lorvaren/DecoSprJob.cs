/*
 * Pairs a worker ID with the state of its job in a small value type.
 */
namespace Lorvaren
{
	/// <summary>
	/// ジョブのIDと状態を保持します．
	/// </summary>
	public struct DecoSprJob
	{
		public int id;	//!< ワーカーID
		public DecoSprJobState state;	//!< ジョブの状態

		public DecoSprJob(int worker_id,DecoSprJobState job)
		{
			id = worker_id;
			state = job;
		}
	}
}
