// Stand-ins for the engine plug-ins (see README): this file only keeps the project non-empty.
namespace NGUIStandIn { }
