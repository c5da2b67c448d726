-- The save database's tables, run as one script by DatabaseCreator on a fresh file: the tables and
-- columns that the commands of src/Database, its models, SqlTable and DatabaseSync read and write.
-- A *_tid INTEGER PRIMARY KEY numbers its rows from 1 in the order they are inserted; an *_id is
-- unique, so DatabaseSync's INSERT OR IGNORE adds each id once. BOOLEAN columns hold 0 or 1 and
-- read back as bool. The scene, entity and item ids compare without case (COLLATE NOCASE): the sync
-- stores them lower-cased, as the dictionaries key them, and the get commands match them as the
-- prefabs spell them (Scene.Id, Entity.Id).

-- Lookup tables, one row per id the game knows (DatabaseSync).
CREATE TABLE scene (
    scene_tid INTEGER PRIMARY KEY,
    scene_id TEXT NOT NULL UNIQUE COLLATE NOCASE,
    clock_elapsed INTEGER,
    clock_rate REAL,
    wind_direction_x REAL,
    wind_direction_z REAL,
    wind_speed REAL,
    wind_strength REAL
);

CREATE TABLE world_segment_distance (
    world_segment_distance_tid INTEGER PRIMARY KEY,
    world_segment_distance_id TEXT NOT NULL UNIQUE
);

CREATE TABLE entity (
    entity_tid INTEGER PRIMARY KEY,
    entity_id TEXT NOT NULL UNIQUE COLLATE NOCASE
);

CREATE TABLE item (
    item_tid INTEGER PRIMARY KEY,
    item_id TEXT NOT NULL UNIQUE COLLATE NOCASE
);

CREATE TABLE equipment_slot (
    equipment_slot_tid INTEGER PRIMARY KEY,
    equipment_slot_id TEXT NOT NULL UNIQUE
);

CREATE TABLE gui_resource_type (
    gui_resource_type_tid INTEGER PRIMARY KEY,
    gui_resource_type TEXT NOT NULL UNIQUE
);

-- One row per GUI view id (InsertGuiViewCommand, UpdateGuiViewCommand, GetGuiViewCommand).
CREATE TABLE gui_view (
    gui_view_tid INTEGER PRIMARY KEY,
    gui_view_id TEXT NOT NULL UNIQUE,
    gui_resource_id TEXT,
    gui_previous_resource_id TEXT,
    gui_resource_type_tid INTEGER
);

-- The save's times, as the text the game formats them to (InsertMetadataCommand,
-- UpdateMetadataCommand, GetMetadataCommand).
CREATE TABLE metadata (
    first_save_datetime TEXT,
    last_save_datetime TEXT,
    time_played REAL
);

-- Saved entities, keyed by their instance guid's text.
CREATE TABLE entity_instance (
    guid TEXT NOT NULL PRIMARY KEY,
    entity_tid INTEGER,
    scene_tid INTEGER,
    world_segment_distance_tid INTEGER,
    segment_index_x INTEGER,
    segment_index_z INTEGER,
    position_x REAL,
    position_y REAL,
    position_z REAL,
    rotation_x REAL,
    rotation_y REAL,
    rotation_z REAL,
    rotation_w REAL,
    scale_x REAL,
    scale_y REAL,
    scale_z REAL,
    is_persistent BOOLEAN,
    has_spawned BOOLEAN,
    state TEXT,
    data TEXT
);

-- Saved items, keyed by their instance guid's text; entity_guid is the holder's, NULL for an item
-- lying in the world. InsertItemInstanceCommand writes no world_segment_distance_tid: an item gets
-- 0 (WorldSegmentDistance.Near, an ItemDescriptor's InMemoryRange unless set), which
-- GetItemsInSegmentCommand matches.
CREATE TABLE item_instance (
    guid TEXT NOT NULL PRIMARY KEY,
    item_tid INTEGER,
    scene_tid INTEGER,
    entity_guid TEXT,
    inventory_slot_index INTEGER,
    equipment_slot_tid INTEGER,
    stacks_count INTEGER,
    world_segment_distance_tid INTEGER NOT NULL DEFAULT 0,
    segment_index_x INTEGER,
    segment_index_z INTEGER,
    position_x REAL,
    position_y REAL,
    position_z REAL,
    rotation_x REAL,
    rotation_y REAL,
    rotation_z REAL,
    rotation_w REAL,
    should_sparkle BOOLEAN
);
